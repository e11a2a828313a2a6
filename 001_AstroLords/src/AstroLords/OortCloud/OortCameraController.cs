/*
 * The camera of the Oort scene. It looks at the cloud's centre from outside (Oort), at a base
 * and its radar (Radar), or closely at one object (Inspection), and glides to the place each
 * state asks for. A change of state is announced through OnCameraStateChanged.
 */
using System;
using UnityEngine;

namespace AstroLords.OortCloud
{
	public class OortCameraController : MonoBehaviour
	{
		public enum DistanceState
		{
			Oort,
			Radar,
			Inspection
		}

		public static event Action<DistanceState, OortEntityView, DistanceState> OnCameraStateChanged;

		[SerializeField]
		private float _oortDistance = 40f;
		[SerializeField]
		private float _radarDistance = 6f;
		[SerializeField]
		private float _inspectionDistance = 1.5f;
		[SerializeField]
		private float _smoothTime = 0.3f;

		private Vector3 _direction = new Vector3 (0f, 0f, -1f);
		private OortEntityView _target;

		public DistanceState State { get; private set; }

		public OortEntityView Target {
			get {
				return _target;
			}
		}

		public void SetState (DistanceState state, OortEntityView target)
		{
			DistanceState prevState = State;
			State = state;
			_target = state == DistanceState.Oort ? null : target;
			if (_target != null && _target.transform.position.sqrMagnitude > 0f) {
				_direction = _target.transform.position.normalized;
			}
			if (OnCameraStateChanged != null) {
				OnCameraStateChanged (prevState, _target, state);
			}
		}

		/// <summary>
		/// Turns the camera to look at the place of the cloud (degrees).
		/// </summary>
		public void RotateTo (float longitude, float latitude)
		{
			_direction = GeometryUtils.getSphereLocation (longitude, latitude, 1f);
		}

		private Vector3 DesiredPosition {
			get {
				switch (State) {
				case DistanceState.Radar:
					return (_target != null ? _target.transform.position : Vector3.zero) + _direction * _radarDistance;
				case DistanceState.Inspection:
					return (_target != null ? _target.transform.position : Vector3.zero) + _direction * _inspectionDistance;
				default:
					return _direction * _oortDistance;
				}
			}
		}

		private void LateUpdate ()
		{
			Vector3 desired = DesiredPosition;
			float t = _smoothTime <= 0f ? 1f : Mathf.Clamp01 (Time.deltaTime / _smoothTime);
			transform.position = Vector3.Lerp (transform.position, desired, t);
			Vector3 lookAt = _target != null ? _target.transform.position : Vector3.zero;
			if ((lookAt - transform.position).sqrMagnitude > 0f) {
				transform.rotation = Quaternion.LookRotation (lookAt - transform.position);
			}
		}
	}
}
