/*
 * Jitters this object's position around the position it had at Start for a set time, then puts it
 * back. Ticking shakeTest in the inspector starts one test shake.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
	public float shakeAmount = 0.7f;

	[Space]
	public float shakeTestTime;
	public bool shakeTest;

	bool shake = false;
	float shakeTime = 0.0f;

	Vector3 initialPosition;
	Vector3 initialPositionGrid;
	Vector3 initialPositionPools;

	/// <summary>
	/// A call during a shake restarts the timer and replaces shakeAmount for later shakes too.
	/// </summary>
	public void VibrateForTime(float time, float amount)
	{
		shake = true;
		shakeTime = time;
		shakeAmount = amount;
	}

	void Start()
	{
		initialPosition = transform.position;
	}

	void Update()
	{
		if (shakeTest)
		{
			VibrateForTime(shakeTestTime, shakeAmount);
			shakeTest = false;
		}

		if (shake)
		{
			if (shakeTime > 0)
			{
				// Each frame adds a random offset within radius shakeAmount, including z.
				transform.position = Random.insideUnitSphere * shakeAmount + initialPosition;
				shakeTime -= Time.deltaTime;
			}
			else
			{
				shakeTime = 0.0f;
				transform.position = initialPosition;
				shake = false;
			}
		}

	}
}
