/*
 * Checks three small behaviours on bare objects, with no scene loaded: a PID controller steering a
 * value, RandomRotation picking an angle each time its object is activated, and ObjectManipulation
 * running a looping sway and a turn on one object. The assembly attribute runs test collections
 * one at a time, so tests in every class take turns with the static Host that each constructor
 * resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The small helpers that steer and shake objects.
public class HelperTests
{
	public HelperTests()
	{
		Host.Reset();
	}

	[Fact]
	public void PidSteersValueToSetPoint()
	{
		PID l_Pid = new PID(2f, 0.1f, 0.01f);
		float l_Value = 0f;
		for (int i = 0; i < 3000; ++i)
		{
			// The controller's output is used as a rate and multiplied by the 0.02 s step, so 3000
			// steps give the value 60 s to settle within 0.05 of 10.
			l_Value += l_Pid.Update(10f, l_Value, 0.02f) * 0.02f;
		}
		Assert.InRange(l_Value, 9.95f, 10.05f);
	}

	[Fact]
	public void RandomRotationStaysInRangeOnItsAxes()
	{
		GameObject l_Object = new GameObject("Leaf");
		// The component is added to an inactive object, so its fields are set before its first
		// activation.
		l_Object.SetActive(false);
		RandomRotation l_Rotation = l_Object.AddComponent<RandomRotation>();
		l_Rotation.m_RotationRange = 30f;
		l_Rotation.m_RandomRotY = true;
		for (int i = 0; i < 20; ++i)
		{
			l_Object.SetActive(true);
			Vector3 l_Euler = l_Object.transform.localEulerAngles;
			// localEulerAngles comes back between 0 and 360, so a reading of 350 becomes -10
			// before the range check.
			float l_Y = l_Euler.y > 180f ? l_Euler.y - 360f : l_Euler.y;
			Assert.InRange(l_Y, -30f, 30f);
			Assert.True(Quaternion.Angle(l_Object.transform.localRotation, Quaternion.Euler(0f, l_Y, 0f)) < 0.01f);
			l_Object.SetActive(false);
		}
	}

	[Fact]
	public void ObjectManipulationSwaysBetweenItsTwoRanges()
	{
		GameObject l_Object = new GameObject("Bubble");
		l_Object.SetActive(false);
		ObjectManipulation l_Manipulation = l_Object.AddComponent<ObjectManipulation>();
		ObjectManipulation.Manipulation l_Sway = new ObjectManipulation.Manipulation();
		l_Sway.m_Type = ObjectManipulation.Manipulation.Type.Position;
		l_Sway.m_Axis = ObjectManipulation.Manipulation.Axis.Y_Axis;
		l_Sway.m_Loop = true;
		l_Sway.m_Sway = true;
		l_Sway.m_Range1 = new Vector2(1f, 1f);
		l_Sway.m_Range2 = new Vector2(-1f, -1f);
		l_Sway.m_Time = 1f;
		l_Sway.m_Speed = 20f;
		// A turn of 30 degrees about the object's own up, which lies along the world's forward.
		ObjectManipulation.Manipulation l_Turn = new ObjectManipulation.Manipulation();
		l_Turn.m_Type = ObjectManipulation.Manipulation.Type.Rotation;
		l_Turn.m_Axis = ObjectManipulation.Manipulation.Axis.Y_Axis;
		l_Turn.m_Loop = true;
		l_Turn.m_Range1 = new Vector2(30f, 30f);
		l_Turn.m_Time = 1f;
		l_Turn.m_Speed = 20f;
		l_Object.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		l_Manipulation.m_Manipulations = new List<ObjectManipulation.Manipulation> { l_Sway, l_Turn };
		l_Object.SetActive(true);
		Assert.Equal(1f, l_Object.transform.localPosition.y, 3);
		List<float> l_Heights = new List<float>();
		for (int i = 0; i < 4; ++i)
		{
			// Heights are read at 0.5, 1.5, 2.5 and 3.5 s of game time (15 frames first, then 30
			// each, at 1/30 s) and must round to 1, -1, 1, -1.
			for (int f = 0; f < (i == 0 ? 15 : 30); ++f)
			{
				Host.RunFrame(1f / 30f);
			}
			l_Heights.Add(l_Object.transform.localPosition.y);
		}
		Assert.Equal(new[] { 1f, -1f, 1f, -1f }, l_Heights.ConvertAll(h => Mathf.Round(h)));
		Assert.Equal(0f, l_Object.transform.localPosition.x, 3);
		// The expected rotation applies the 30 degree turn after the starting 90 degrees about x,
		// so the turn is taken in the object's own frame.
		Assert.True(Quaternion.Angle(Quaternion.Euler(90f, 0f, 0f) * Quaternion.Euler(0f, 30f, 0f), l_Object.transform.localRotation) < 0.1f);
	}
}
