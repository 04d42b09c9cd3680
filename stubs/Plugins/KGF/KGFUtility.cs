// Stand-in for KGF's KGFUtility: the one helper the game uses, copying a sequence into a new list.
using System.Collections.Generic;

public static class KGFUtility
{
	public static List<T> ToDynList<T>(IEnumerable<T> theEnumerable)
	{
		return new List<T>(theEnumerable);
	}
}
