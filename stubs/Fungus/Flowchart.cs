// Stand-in for Fungus's Flowchart component (the rest of the Fungus types the game declares live
// in src/Fungus). Running a block records its name and prints it, in place of the dialog the
// block would show.
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
	public class Flowchart : MonoBehaviour
	{
		private readonly List<string> executedBlocks = new List<string>();

		/// <summary>Stand-in only: the names of the blocks run, oldest first.</summary>
		public IReadOnlyList<string> ExecutedBlocks { get { return executedBlocks; } }

		public bool ExecuteBlock(string blockName)
		{
			executedBlocks.Add(blockName);
			Debug.Log("Tutorial block: " + blockName);
			return true;
		}
	}
}
