/*
 * Unity component that owns one native material. Awake creates it and pushes every serialized
 * setting through SetNativeMaterial, and OnDestroy destroys it. Property setters store the value
 * and forward it to the native object. Assigning a different surfaceType first overwrites roll
 * friction and the bump fields with that surface's preset, leaving the friction multiplier alone,
 * then resyncs all values.
 */
using System;
using PelvaLix.Internal;
using UnityEngine;

namespace PelvaLix
{
	public class Material : MonoBehaviour, IMaterial
	{
		[SerializeField]
		float m_bumpMin;
		[SerializeField]
		float m_bumpMax;
		[SerializeField]
		SurfaceType m_surfaceType;
		[SerializeField]
		int m_userData;

		/// <summary>
		/// Native handle, zero until Awake and again after OnDestroy; SetNativeMaterial checks for
		/// zero before pushing anything.
		/// </summary>
		IntPtr m_ptr;

		[SerializeField]
		float m_rollFriction = 0.01f;
		public float rollFriction
		{
			get { return m_rollFriction; }
			set
			{
				m_rollFriction = value;
				NativeAPI.CX_MaterialSetWheelRollFric(m_ptr, value);
			}
		}

		[SerializeField]
		float m_bumpScale = 30.0f;
		public float bumpScale
		{
			get { return m_bumpScale; }
			set
			{
				m_bumpScale = value;
				NativeAPI.CX_MaterialSetBumpScale(m_ptr, value);
			}
		}

		[SerializeField]
		float m_friction = 1;
		public float friction
		{
			get { return m_friction; }
			set
			{
				m_friction = value;
				NativeAPI.CX_MaterialSetFrictionMultiplier(m_ptr, value);
			}
		}

		public SurfaceType surfaceType
		{
			get { return m_surfaceType; }
			set
			{
				// Presets run only when the type actually changes, so assigning the current type
				// keeps any hand-tuned roll friction and bump values.
				if (m_surfaceType != value)
				{
					switch (m_surfaceType = value)
					{
						case SurfaceType.Asphalt:
							SetAsphalt();
							break;
						case SurfaceType.Grass:
							SetGrass();
							break;
						case SurfaceType.Sand:
							SetSand();
							break;
						case SurfaceType.Earth:
							SetEarth();
							break;
						case SurfaceType.Snow:
							SetSnow();
							break;
						case SurfaceType.Ice:
							SetIce();
							break;
						// Any other value skips the preset but still stores the new type and
						// resyncs the native object.
						default:
							break;
					}
					SetNativeMaterial();
				}
			}
		}


		public IntPtr GetNativePtr()
		{
			return m_ptr;
		}


		public float bumpMin
		{
			get { return m_bumpMin; }
			set
			{
				m_bumpMin = value;
				NativeAPI.CX_MaterialSetBumpMin(m_ptr, value);
			}
		}

		public float bumpMax
		{
			get { return m_bumpMax; }
			set
			{
				m_bumpMax = value;
				NativeAPI.CX_MaterialSetBumpMax(m_ptr, value);
			}
		}

		public int userData
		{
			get { return m_userData; }
			// Kept on the managed side only; no native call here reads it.
			set { m_userData = value; }
		}

		void Reset()
		{
			m_friction = 1.0f;
			// Goes through the property so the Asphalt preset is applied, but if the type is
			// already Asphalt the preset fields stay as they are.
			surfaceType = SurfaceType.Asphalt;
		}

		void Awake()
		{
			m_ptr = NativeAPI.CX_CreateMaterial();
			SetNativeMaterial();
		}

		void OnDestroy()
		{
			NativeAPI.CX_DestroyMaterial(m_ptr);
			// Cleared so a later SetNativeMaterial call skips the destroyed handle.
			m_ptr = IntPtr.Zero;
		}

		void SetAsphalt()
		{
			m_rollFriction = 0.007f;
			m_bumpMin = 0;
			m_bumpMax = 0;
			m_bumpScale = 30.0f;
		}

		void SetGrass()
		{
			m_rollFriction = 0.1f;
			m_bumpMin = -0.03f;
			m_bumpMax = 0.03f;
			m_bumpScale = 8;
		}

		void SetSand()
		{
			m_rollFriction = 0.13f;
			m_bumpMin = -0.03f;
			m_bumpMax = 0.03f;
			m_bumpScale = 8;
		}

		void SetEarth()
		{
			m_rollFriction = 0.06f;
			m_bumpMin = -0.03f;
			m_bumpMax = 0.03f;
			m_bumpScale = 8;
		}

		void SetSnow()
		{
			m_rollFriction = 0.8f;
			m_bumpMin = -0.03f;
			m_bumpMax = 0.03f;
			m_bumpScale = 8;
		}

		void SetIce()
		{
			m_rollFriction = 0.01f;
			m_bumpMin = -0.01f;
			m_bumpMax = 0.01f;
			m_bumpScale = 8;
		}

		void SetNativeMaterial()
		{
			if (m_ptr == IntPtr.Zero)
				return;

			NativeAPI.CX_MaterialSetType(m_ptr, (int)m_surfaceType);
			NativeAPI.CX_MaterialSetWheelRollFric(m_ptr, m_rollFriction);
			NativeAPI.CX_MaterialSetFrictionMultiplier(m_ptr, m_friction);
			NativeAPI.CX_MaterialSetBumpMin(m_ptr, m_bumpMin);
			NativeAPI.CX_MaterialSetBumpMax(m_ptr, m_bumpMax);
			NativeAPI.CX_MaterialSetBumpScale(m_ptr, m_bumpScale);
		}
	}
}
