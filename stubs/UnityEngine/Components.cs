// Stand-in for the Unity engine (it can't run here): plain straight-line physics, and sound,
// particles and rendering that keep what is set on them and count plays and emits.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RigidbodyConstraints { None, FreezePositionX }

	/// <summary>
	/// Straight-line physics: each fixed step the body is pushed along its forward by its wheels'
	/// motor torque over radius, held to what the tyres can grip (mass × 9.81), and by the forward
	/// part of AddForce; brake torque over radius slows it to a stop without reversing it. Steering
	/// does not turn the body.
	/// </summary>
	public class Rigidbody : Component {
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public RigidbodyConstraints constraints;
		Vector3 force;

		public void AddForce(Vector3 force) {
			this.force = this.force + force;
		}

		/// <summary>The body does not turn in straight-line physics.</summary>
		public void AddTorque(Vector3 torque) {
		}

		internal void Simulate() {
			float drive = 0f, brake = 0f, dt = Time.deltaTime;
			var wheels = new List<WheelCollider>();
			FindWheels(transform, wheels);
			foreach (WheelCollider wheel in wheels) {
				drive += wheel.motorTorque / wheel.radius;
				brake += wheel.brakeTorque / wheel.radius;
			}
			float grip = mass * 9.81f;
			Vector3 forward = transform.forward;
			float speed = Vector3.Dot(velocity, forward) + (Mathf.Clamp(drive, -grip, grip) + Vector3.Dot(force, forward)) / mass * dt;
			float slowing = brake / mass * dt;
			speed = speed > 0f ? Math.Max(0f, speed - slowing) : Math.Min(0f, speed + slowing);
			force = new Vector3();
			velocity = forward * speed;
			transform.position = transform.position + velocity * dt;
			foreach (WheelCollider wheel in wheels)
				wheel.rpm = speed / (2f * (float)Math.PI * wheel.radius) * 60f;
		}

		static void FindWheels(Transform t, List<WheelCollider> wheels) {
			if (!t.gameObject.activeSelf)
				return;
			if (t.GetComponent<WheelCollider>() is WheelCollider wheel)
				wheels.Add(wheel);
			foreach (Transform child in t.children)
				FindWheels(child, wheels);
		}
	}

	public class WheelCollider : Component {
		public float radius = 0.5f;
		public float rpm;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;

		public void GetWorldPose(out Vector3 pos, out Quaternion quat) {
			pos = transform.position;
			quat = transform.rotation;
		}
	}

	public class AudioSource : Component {
		public float pitch = 1f;
		public float volume = 1f;
		public int plays;

		public void Play() {
			plays++;
		}
	}

	public class ParticleSystem : Component {
		public int emitted;

		public void Emit(int count) {
			emitted += count;
		}
	}

	/// <summary>A struct here, so that each cloned renderer keeps its own colour.</summary>
	public struct Material {
		public Color color;
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public struct Keyframe {
		public float time;
		public float value;

		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve {
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) {
			this.keys = keys;
		}

		/// <summary>Linear between the keys, the ends held.</summary>
		public float Evaluate(float time) {
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) {
		}
	}

	public class Canvas : Component {
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}

	public class Slider : Component {
		public float value;
	}
}
