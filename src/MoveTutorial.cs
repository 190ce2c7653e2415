using UnityEngine;

/// <summary>
/// A hand that shows a swipe from one point to another, over and over; the component stays active
/// and shows or hides its visual.
/// </summary>
public class MoveTutorial : MonoBehaviour
{
    public static MoveTutorial Instance { get; private set; }

    /// <summary>
    /// The hand, a child of this object.
    /// </summary>
    public GameObject Visual;

    /// <summary>
    /// Seconds of one swipe.
    /// </summary>
    public float Duration = 1f;

    bool _Showing;
    Vector3 _From;
    Vector3 _To;
    float _Time;

    void Awake()
    {
        Instance = this;
        if (!_Showing && Visual != null)
            Visual.SetActive(false);
    }

    /// <summary>
    /// Shows the hand moving from one point to the other.
    /// </summary>
    public void Show(Vector3 from, Vector3 to)
    {
        _From = from;
        _To = to;
        _Time = 0;
        _Showing = true;
        Visual.SetActive(true);
        Visual.transform.position = from;
    }

    /// <summary>
    /// Hides the hand.
    /// </summary>
    public void Stop()
    {
        _Showing = false;
        Visual.SetActive(false);
    }

    void Update()
    {
        if (!_Showing)
            return;
        _Time += Time.deltaTime;
        Visual.transform.position = Vector3.Lerp(_From, _To, Mathf.Repeat(_Time, Duration) / Duration);
    }
}
