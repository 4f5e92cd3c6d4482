// Stand-in for Fungus's Flowchart component (the rest of the Fungus types the game declares live
// in src/Fungus). Running a block records its name and prints it, in place of the dialog the
// block would show, then makes the block's method calls on the flowchart's owner (Fungus's Invoke
// Method commands, which the prefab holding the flowchart lists in Calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Fungus
{
	public class Flowchart : MonoBehaviour
	{
		private readonly List<string> executedBlocks = new List<string>();

		/// <summary>
		/// Stand-in only: the blocks' method calls, in the order each block makes them, each as
		/// "BLOCK METHOD ARGUMENT": the block calls the public METHOD of a component on the
		/// flowchart's object or its parents with ARGUMENT.
		/// </summary>
		public List<string> Calls = new List<string>();

		/// <summary>Stand-in only: the names of the blocks run, oldest first.</summary>
		public IReadOnlyList<string> ExecutedBlocks { get { return executedBlocks; } }

		public bool ExecuteBlock(string blockName)
		{
			executedBlocks.Add(blockName);
			Debug.Log("Tutorial block: " + blockName);
			foreach (string[] call in Calls.Select(c => c.Split(' ')).Where(c => c[0] == blockName))
			{
				foreach (MonoBehaviour target in GetComponentsInParent<MonoBehaviour>())
				{
					MethodInfo method = target.GetType().GetMethod(call[1], BindingFlags.Instance | BindingFlags.Public);
					if (method == null) continue;
					method.Invoke(target, new[] { Convert.ChangeType(call[2], method.GetParameters()[0].ParameterType) });
					break;
				}
			}
			return true;
		}
	}
}
