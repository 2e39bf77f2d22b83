/*
 * Sort order for evaluation results: by time, descending or ascending.
 */
namespace NorneFen
{
	namespace Network
	{
		public enum EvaluationOrder
		{
			Time = 0,
			Descent = 1,
			Ascent = 2,
			Max = 3
		}
	}
}
