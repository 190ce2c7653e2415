/*
 * Spins a transform each frame by EulerAngles times Speed degrees per second, defaulting the
 * target to this object's own transform.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public Space Space;
	public Vector3 EulerAngles;
	public float Speed;
	public Transform Target;
	public bool RealTime = false;



	void OnValidate()
	{
		if (Target == null) Target = transform;
	}

	void Awake()
	{
		if (Target == null) Target = transform;
	}

	void Update()
	{
		if (Target != null)
		{
			// Unscaled delta time keeps rotation going when Time.timeScale is zero, such as during
			// a pause.
			if(RealTime) Target.Rotate(EulerAngles * (Speed * Time.unscaledDeltaTime), Space); else Target.Rotate(EulerAngles * (Speed * Time.deltaTime), Space);
		}
	}
}
