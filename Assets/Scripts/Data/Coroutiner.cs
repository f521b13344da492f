/*
 * Lets code without a MonoBehaviour of its own run a coroutine: each call creates a temporary
 * GameObject with a CoroutinerInstance, runs the iterator on it, and destroys that object when the
 * iterator ends.
 */
using System.Collections;
using UnityEngine;

namespace Scripts.Data
{
	public static class Coroutiner
	{

		public static Coroutine StartCoroutine(IEnumerator iterationResult)
		{
			GameObject go = new GameObject("Coroutiner");

			CoroutinerInstance ins = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;

			return ins.ProcessWork(iterationResult);
		}

	}


	public class CoroutinerInstance : MonoBehaviour
	{

		public Coroutine ProcessWork(IEnumerator iterationResult)
		{
			return StartCoroutine(DestroyWhenComplete(iterationResult));
		}

		public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
		{
			// Waiting on the nested coroutine delays Destroy until that coroutine finishes.
			yield return StartCoroutine(iterationResult);
			Destroy(gameObject);
			yield break;
		}
	}
}
