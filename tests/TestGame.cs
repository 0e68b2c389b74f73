// The game as the start runs it, for tests: the example's own scene and typed commands, on a fresh
// data folder. Every game static is set back to its initial value first, as in a new process, so
// that tests don't see each other's state; the engine's state is static too, so tests run one by one.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestGame
{
	public readonly Commands Cmd = new Commands();
	public readonly string DataDir;

	public TestGame(string dataDir = null, bool editor = false)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "citytest_" + Guid.NewGuid().ToString("N"));
		ResetStatics();
		Scene.Build(DataDir, editor);
		Cmd.Frames(1);
	}

	/// <summary>A fresh game with the tutorial's first two pages closed, as a new player does (step 1 stays current).</summary>
	public static TestGame PastTutorialPages(bool editor = false)
	{
		var game = new TestGame(null, editor);
		game.Run("press CloseTapped", "press CloseTapped");
		return game;
	}

	/// <summary>Runs typed commands, as at the start's prompt, and returns what they print.</summary>
	public string Run(params string[] lines)
	{
		return string.Concat(lines.Select(l => Cmd.Run(l)));
	}

	/// <summary>The same data folder started again, as a new process would.</summary>
	public TestGame Restart()
	{
		return new TestGame(DataDir);
	}

	static void ResetStatics()
	{
		foreach (Assembly a in new[] { typeof(Player).Assembly, typeof(EngineHost).Assembly })
			foreach (Type t in a.GetTypes())
				if (!t.ContainsGenericParameters)
				{
					// The compiler leaves out initializers to a default value (`= 0`, `= null`): clear every field first.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
					// ConstructorInfo.Invoke does not run a type initializer again, a call to it does.
					if (t.TypeInitializer != null)
					{
						var run = new DynamicMethod("reset", null, Type.EmptyTypes, t.Module, true);
						ILGenerator il = run.GetILGenerator();
						il.Emit(OpCodes.Call, t.TypeInitializer);
						il.Emit(OpCodes.Ret);
						run.Invoke(null, null);
					}
				}
	}
}
