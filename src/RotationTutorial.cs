using UnityEngine;

/// <summary>
/// The rotation step of the tutorial; the component stays active and shows or hides its visual.
/// </summary>
public class RotationTutorial : MonoBehaviour
{
    public static RotationTutorial Instance { get; private set; }

    /// <summary>
    /// The hint, a child of this object.
    /// </summary>
    public GameObject Visual;

    bool _Showing;

    void Awake()
    {
        Instance = this;
        if (!_Showing && Visual != null)
            Visual.SetActive(false);
    }

    public void Show()
    {
        _Showing = true;
        Visual.SetActive(true);
    }

    public void Hide()
    {
        _Showing = false;
        Visual.SetActive(false);
    }
}
