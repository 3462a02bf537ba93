using System.Collections.Generic;

public static class ListExtensions
{
	/* seed로 정해지는 Fisher-Yates 섞기 (같은 seed면 언제나 같은 배치) */
	public static void Shuffle<T>(this List<T> list, int seed)
	{
		System.Random random = new System.Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
