using UnityEngine;

/// <summary>
/// Marks the selected marble; the component stays active and shows or hides its visual.
/// </summary>
public class SelectedIndicator : MonoBehaviour
{
    /// <summary>
    /// The mark, a child of this object.
    /// </summary>
    public GameObject Visual;

    /// <summary>
    /// Added to the marble's position.
    /// </summary>
    public Vector3 Offset;

    Marble _Target;

    /// <summary>
    /// The marble to follow; null hides the mark.
    /// </summary>
    public Marble Target
    {
        get
        {
            return _Target;
        }
        set
        {
            _Target = value;
            Follow();
        }
    }

    void LateUpdate()
    {
        Follow();
    }

    void Follow()
    {
        bool visible = _Target != null && _Target.gameObject.activeInHierarchy;
        if (visible)
            transform.position = _Target.transform.position + Offset;
        if (Visual != null && Visual.activeSelf != visible)
            Visual.SetActive(visible);
    }
}
