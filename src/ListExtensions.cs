using System.Collections.Generic;

/// <summary>
/// Shuffles a list in place with the Fisher–Yates method, giving every ordering equal chance.
/// </summary>
public static class ListExtensions 
{
    public static void Shuffle<T>(this List<T> list) 
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1) 
        {
            n--;
            // k is drawn from 0..n inclusive and swapped into slot n. For three items, slot 2
            // takes one of three, then slot 1 takes one of two.
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
