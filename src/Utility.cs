/*
 * Small helpers: GlobalCoroutine runs an enumerator on its own temporary game object, LocalizeText
 * looks up localized text lazily, and Extensions adds Zip and Chunk for sequences.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GlobalCoroutine : MonoBehaviour
{
	/// <summary>
	/// Each call creates a new game object, which destroys itself when the enumerator ends.
	/// </summary>
	public static void Go(System.Collections.IEnumerator coroutine)
	{
		var cor = new GameObject(){name= "GlobalCoroutine"}.AddComponent<GlobalCoroutine>();
		if(cor!=null){
			cor.StartCoroutine(cor.Do(coroutine));
		}
	}
	
	private System.Collections.IEnumerator Do(System.Collections.IEnumerator src)
	{
		// Values the source yields are discarded rather than waited on, so every step takes
		// exactly one frame.
		while(src.MoveNext()){
			yield return null;
		}
		Destroy(gameObject);
	}
}

public class LocalizeText
{
	public string Id;
	public string Text;
	
	public LocalizeText(string id)
	{
		this.Id = id;
	}
	
	/// <summary>
	/// The looked-up text is cached; an empty result is looked up again on the next call.
	/// </summary>
	override public string ToString(){
		if(string.IsNullOrEmpty(Text))
		{
			this.Text = Localization.Get(Id);
		}
		return Text;
	}
}

public class LocalizeTextList : List<LocalizeText>
{
	public LocalizeTextList(params string[] strings)
	{
		foreach(var s in strings){
			Add(new LocalizeText(s));
		}
	}
	
	public LocalizeTextList(IEnumerable<string> strings)
	{
		foreach(var s in strings){
			Add(new LocalizeText(s));
		}
	}
	
	public List<string> ToStringList()
	{
		var l = new List<string>();
		foreach(var lt in this){
			l.Add(lt.ToString());
		}
		return l;
	}
}


// Zipが見つからなかったので実装
internal static class Extensions
{
    /// <summary>
    /// Stops at the shorter sequence, so [1,2,3] zipped with [a,b] gives two results. Being an
    /// iterator, the null checks run only when enumeration starts.
    /// </summary>
    public static IEnumerable<T> Zip<A, B, T>(this IEnumerable<A> seqA, IEnumerable<B> seqB, Func<A, B, T> func)
	{
	    if (seqA == null)
			throw new ArgumentNullException("seqA");
	    if (seqB == null)
			throw new ArgumentNullException("seqB");

		using (var iteratorA = seqA.GetEnumerator())
		using (var iteratorB = seqB.GetEnumerator())
		while (iteratorA.MoveNext() && iteratorB.MoveNext())
		{
 			yield return func(iteratorA.Current, iteratorB.Current);
		}
	}

    /// <summary>
    /// Five items with a size of 2 give chunks of 2, 2 and 1. Each chunk is a lazy Take over a
    /// chain of Skips, so the source is walked again for every chunk, and the size check also waits
    /// until enumeration.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> self, int chunkSize)
    {
        if (chunkSize <= 0) {
            throw new ArgumentException("Chunk size must be greater than 0.", "chunkSize");
        }
        
        while (self.Any()) {
            yield return self.Take(chunkSize);
            self = self.Skip(chunkSize);
        }
    }
}
