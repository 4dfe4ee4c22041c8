/*
 * Normalises paging arguments in place: an item count of zero or less becomes 5000, and a negative
 * start becomes 0.
 */
namespace BraleMex.Utils
{
	public static class PagingHelper
	{
		public const int MAX_ITEM_COUNT = 5000;
		public static void AdjustPagingSettings(ref int startPosition, ref int itemCount)
		{
			if (itemCount <= 0)
			{
				itemCount = MAX_ITEM_COUNT;
			}

			if (startPosition < 0)
			{
				startPosition = 0;
			}
		}
	}
}
