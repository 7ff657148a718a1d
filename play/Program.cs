// The start's console: play <show-jumping|breeding|3d> [--data DIR] [--server URL] [--platform NAME], then
// commands from standard input, one a line, with frames run between them (see the README's "Start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	// Frames run after the start and after each input: the input lands on the next frame, and the menus
	// need a few more to add and draw the next screen.
	const int Step = 5;

	public static int Main(string[] args)
	{
		var options = new Dictionary<string, string> { ["--data"] = "data", ["--server"] = null, ["--platform"] = "WindowsPlayer" };
		string app = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (options.ContainsKey(args[i]) && i + 1 < args.Length)
				options[args[i]] = args[++i];
			else if (app == null)
				app = args[i];
			else
				app = "?";
		}
		try
		{
			Play.Start(app, options["--data"], options["--server"], options["--platform"]);
		}
		catch (ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine("usage: play <show-jumping|breeding|3d> [--data DIR] [--server URL] [--platform NAME]");
			return 2;
		}
		Run(Step);
		string line;
		while ((line = Console.ReadLine()) != null && Command(line.Trim()))
		{
		}
		PlayerLoop.Quit();
		return 0;
	}

	// Runs one command; false for quit.
	static bool Command(string line)
	{
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string rest = line.Substring(words[0].Length).Trim();
		int n;
		float x, y;
		KeyCode key;
		switch (words[0])
		{
			case "quit":
				return false;
			case "screen":
				IList<GUIRecorder.Control> controls = GUIRecorder.Controls;
				for (int i = 0; i < controls.Count; i++)
					Console.WriteLine(i + ": " + controls[i]);
				return true;
			case "frames":
				if (!int.TryParse(rest, out n))
					break;
				Run(n);
				return true;
			case "click":
				if (rest.Length == 0)
					break;
				if (!(int.TryParse(rest, out n) ? GUIRecorder.ClickNext(n) : GUIRecorder.ClickNext(rest)))
					return NoSuchControl(rest);
				Run(Step);
				return true;
			case "type":
				if (words.Length < 2 || !int.TryParse(words[1], out n))
					break;
				if (!GUIRecorder.TypeNext(n, rest.Substring(words[1].Length).Trim()))
					return NoSuchControl(words[1]);
				Run(Step);
				return true;
			case "tap":
				if (words.Length < 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) ||
					!float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					break;
				Input.SimulateTouch(new Vector2(x, y));
				Run(Step);
				return true;
			case "drag":
				float[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
					.Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? x : float.NaN).ToArray();
				if (p.Length != 4 || p.Any(float.IsNaN))
					break;
				Input.SimulateDrag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), Step);
				Run(2 * Step);
				return true;
			case "pick":
				DeviceGallery.PickedImagePath = rest.Length == 0 ? null : System.IO.Path.GetFullPath(rest);
				return true;
			case "key":
				if (!Enum.TryParse(rest, true, out key))
					break;
				Input.SimulateKey(key);
				GUIRecorder.KeyNext(key);
				Run(Step);
				return true;
		}
		Console.WriteLine("unknown command: " + line + " (screen, click N|TEXT, type N TEXT, tap X Y, drag X1 Y1 X2 Y2, key NAME, pick [FILE], frames N, quit)");
		return true;
	}

	// Frames take real time, as on a device, so that web requests can answer while they run.
	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.RunFrame();
			System.Threading.Thread.Sleep(10);
		}
	}

	static bool NoSuchControl(string which)
	{
		Console.WriteLine("no such control: " + which);
		return true;
	}
}
