using System.Collections.Generic;

namespace Pathfinding.Util {
	public static class ArrayPoolExtensions {
		/// <summary>
		/// Claims an array from the pool whose length equals the number of elements in the list,
		/// copies the contents of the list into it and returns it.
		/// </summary>
		public static T[] ToArrayFromPool<T>(this List<T> list)
		{
			var result = ArrayPool<T>.ClaimWithExactLength(list.Count);

			// The claimed length equals list.Count, so the loop copies every element exactly once.
			for (int i = 0; i < result.Length; i++) result[i] = list[i];
			return result;
		}
	}
}
