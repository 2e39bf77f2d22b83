using NorneFen.Util;

namespace NorneFen
{
	namespace FX
	{
		/// <summary>
		/// Max is a count sentinel, not a sound type.
		/// </summary>
		public enum SoundType
		{
			None = 0,
			BGM, // 배경 음악
			Ambience, // 반복 효과음
			FX, // 효과음
			UI, // 효과음 - UI
			Max
		}
	}
}
