using UnityEngine;

namespace MilkShake
{
	/// <summary>
	/// Shake parameters that control the way a shake looks.
	/// </summary>
	public interface IShakeParameters
	{
		/// <summary>
		/// The type of the shake.
		/// </summary>
		ShakeType ShakeType { get; set; }
		/// <summary>
		/// The strength of the shake.
		/// </summary>
		float Strength { get; set; }

		float Roughness { get; set; }

		/// <summary>
		/// Gradually strengthen the shake from strength 0 to the max strength within this timespan.
		/// </summary>
		float FadeIn { get; set; }

		/// <summary>
		/// Gradually weaken the shake from the max strength to strength 0 within this timespan.
		/// </summary>
		float FadeOut { get; set; }

		/// <summary>
		/// The influence a shake has on position.
		/// </summary>
		Vector3 PositionInfluence { get; set; }

		/// <summary>
		/// How much rotation does a shake has on rotation.
		/// </summary>
		Vector3 RotationInfluence { get; set; }
	}



	public enum ShakeState
	{
		FadingIn,
		Sustained,
		FadingOut,
		Stopped
	}

	public enum ShakeType
	{
		/// <summary>
		/// One shot shakes fade automatically and then stop.
		/// </summary>
		OneShot,

		/// <summary>
		/// Sustained shakes need to faded out by the user.
		/// </summary>
		Sustained
	}
}
