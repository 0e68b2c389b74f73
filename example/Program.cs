// The start: `dotnet run --project example [-- DATA_DIR] [--editor] [--server DIR] [--signed-in]`. Builds the main scene, runs the
// first frame, then reads typed commands (see Commands) from standard input. Typed at a terminal,
// frames of 1/30 s run while it waits for the next line; piped, the commands run one after another
// and only the commands run frames, so a piped session always plays the same way.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		string dataDir = null;
		bool editor = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--editor")
				editor = true;
			else if (args[i] == "--server" && i + 1 < args.Length)
				GameServer.dataFolder = args[++i];
			else if (args[i] == "--signed-in")
				Device.GameCenter.signInAnswer = true;
			else
				dataDir = args[i];
		}
		if (dataDir == null)
			dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".citygame");

		// The editor tools write to the desktop, which .NET names only when the folder is there.
		if (editor)
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));
		Scene.Build(dataDir, editor);
		var cmd = new Commands();
		cmd.Frames(1);
		Console.WriteLine("City, data in " + dataDir + (editor ? " (editor)" : string.Empty) + (GameServer.dataFolder != null ? ", server in " + GameServer.dataFolder : string.Empty) + ". Commands:");
		Console.Write(Commands.Help);

		if (Console.IsInputRedirected)
		{
			string line;
			while (!cmd.Quit && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				Console.Write(cmd.Run(line));
			}
			return 0;
		}

		var lines = new BlockingCollection<string>();
		var reader = new Thread(() => {
			string l;
			while ((l = Console.ReadLine()) != null)
				lines.Add(l);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		Console.Write("> ");
		while (!cmd.Quit && !lines.IsCompleted)
		{
			string line;
			if (lines.TryTake(out line, TimeSpan.FromSeconds(Commands.FrameTime)))
			{
				Console.Write(cmd.Run(line));
				if (!cmd.Quit)
					Console.Write("> ");
			}
			else if (!cmd.Paused)
			{
				cmd.Frames(1);
			}
		}
		return 0;
	}
}
