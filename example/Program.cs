using System;
using System.IO;

/// <summary>
/// dotnet run --project example -- [SCENE [COMMANDFILE]]: loads the scene (default "game") and runs
/// the commands, one per line, from the file or from standard input, until quit or the end of
/// the input.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "game";
		TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
		// Commands that do not come from a terminal are echoed, so the output reads as a session.
		bool echo = args.Length > 1 || Console.IsInputRedirected;

		Host host = new Host();
		// The game server's stand-in on a free loopback port, unless GAME_SERVER_HOST names a server.
		if (Environment.GetEnvironmentVariable("GAME_SERVER_HOST") == null)
			Environment.SetEnvironmentVariable("GAME_SERVER_HOST", GameServer.Start(0, UnityEngine.EngineHost.DataPath + "/XML_MP_CARDS.txt"));
		// The socket server's stand-in likewise, unless DARKSTAR_PORT names a running one.
		if (Environment.GetEnvironmentVariable("DARKSTAR_PORT") == null)
			Environment.SetEnvironmentVariable("DARKSTAR_PORT", SocketServer.Start(0, UnityEngine.EngineHost.DataPath + "/XML_MP_CARDS.txt").ToString());
		host.LoadScene(scene);
		string line;
		while (!host.Finished && (line = input.ReadLine()) != null)
		{
			if (echo && line.Trim().Length > 0)
				Console.WriteLine("> " + line);
			Console.Write(host.Execute(line));
		}
		// The end of the input closes the game, as quit does.
		if (!host.Finished)
			Console.Write(host.Execute("quit"));
		return 0;
	}
}
