// The console host: registers the levels, loads level 1 and runs commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// A flag counts only when a value follows it, and ++i skips over that value. A trailing
		// flag, or any unknown word, is passed over.
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--pay") {
				// Enum.Parse throws on a name the enum lacks. That exception is not caught here,
				// so the run ends before any level loads.
				FactoryLevel.payMethod = Enum.Parse<ItemMallManager.AndroidPayMethod>(args[++i]);
			} else if (args[i] == "--platform") {
				Application.platform = Enum.Parse<RuntimePlatform>(args[++i]);
			}
		}
		// The builders must be registered before LoadLevel asks for level 1.
		Levels.Register();
		// The first frame loads the level and starts its scripts.
		Application.LoadLevel(1);
		Engine.Frame();
		string line;
		// Quit is checked before each read, and the end of input (a null line) also ends the loop.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			if (!Run(line)) {
				break;
			}
		}
	}

	// Runs one command line; false when the run should stop (quit, or the game quit).
	public static bool Run(string line)
	{
		// Splitting on spaces and tabs with empty entries removed lets words be separated by any
		// run of blanks.
		string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return !Engine.quit;
		}
		// A missing word throws IndexOutOfRangeException and a malformed number throws
		// FormatException. Both are printed as "bad command", and the loop goes on.
		try {
			switch (w[0]) {
			case "quit":
				return false;
			case "wait":
				Engine.Run(Number(w[1]));
				break;
			case "key":
				Engine.PressKey(Enum.Parse<KeyCode>(w[1]));
				Engine.Frame();
				break;
			case "touch":
				// An optional fifth word is parsed as an int and defaults to 0.
				Engine.Touch(Enum.Parse<TouchPhase>(w[1]), Number(w[2]), Number(w[3]), w.Length > 4 ? int.Parse(w[4]) : 0);
				Engine.Frame();
				break;
			case "tap":
				// A tap is a Began touch in one frame and an Ended touch at the same point in the
				// next.
				Engine.Touch(TouchPhase.Began, Number(w[1]), Number(w[2]));
				Engine.Frame();
				Engine.Touch(TouchPhase.Ended, Number(w[1]), Number(w[2]));
				Engine.Frame();
				break;
			case "mouse":
				Engine.MoveMouse(Number(w[1]), Number(w[2]));
				Engine.Frame();
				break;
			case "click":
				Engine.Click(Number(w[1]), Number(w[2]));
				Engine.Frame();
				break;
			case "send":
				Send(w);
				break;
			case "show":
				foreach (string s in Engine.Show()) {
					Engine.Print(s);
				}
				break;
			default:
				Engine.Print("unknown command: " + line);
				break;
			}
		} catch (Exception e) {
			Engine.Print("bad command: " + line + " (" + e.Message + ")");
		}
		return !Engine.quit;
	}

	// The messages that the scene's buttons send to these scripts: all that send reaches.
	static readonly string[] buttonMessages = {
		"StartFactory.SetFactoryState", "StartFactory.SetChooseRobotState", "StartFactory.SetAutoAim", "StartFactory.BuyItem",
		"StartFactory.requestPurchase", "StartFactory.restoreCompleteTransaction", "StartFactory.CanLoadGameLevel",
		"EquipPane.popupEquipTips", "ItemmallBuyPane.buyMoneyOrEnergy", "ItemmallBuyPane.unlockMapStage",
	};

	// send OBJECT METHOD [ARG...]: calls a button's message on each script of the object, as SendMessage finds it,
	// in the next frame, and prints what it returns.
	static void Send(string[] w)
	{
		// Only pairs listed in buttonMessages pass. The check needs both w[1] and w[2], so a short
		// line throws into Run's catch.
		if (Array.IndexOf(buttonMessages, w[1] + "." + w[2]) < 0) {
			Engine.Print("send: " + w[1] + "." + w[2] + " is not a button's message");
			return;
		}
		// GameObject.Find returns a single object, so when several share a name only one of them
		// is reached.
		GameObject go = GameObject.Find(w[1]);
		if (go == null) {
			Engine.Print("send: no object " + w[1]);
			return;
		}
		int argCount = w.Length - 3;
		List<Action> calls = new List<Action>();
		// Every script on the object with a matching method gets its own queued call, in
		// GetComponents order.
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
			MethodInfo m = FindMethod(mb.GetType(), w[2], argCount);
			if (m == null) {
				continue;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] values = new object[argCount];
			for (int i = 0; i < argCount; i++) {
				// Arguments are converted now, before any call is queued. A conversion failure
				// throws into Run, and none of the calls runs.
				values[i] = Convert(w[3 + i], ps[i].ParameterType);
			}
			MonoBehaviour script = mb;
			calls.Add(() => {
				try {
					object result = m.Invoke(script, values);
					if (m.ReturnType != typeof(void)) {
						Engine.Print(script.GetType().Name + "." + m.Name + ": " + result);
					}
				} catch (TargetInvocationException e) {
					// Each call has its own try, so an exception in one script still lets the
					// later scripts' calls run.
					Engine.Print("Exception in " + script.GetType().Name + "." + m.Name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				}
			});
		}
		if (calls.Count == 0) {
			Engine.Print("send: no method " + w[2] + " with " + argCount + " arguments on " + w[1]);
			return;
		}
		Engine.Frame(() => calls.ForEach(call => call()));
	}

	static MethodInfo FindMethod(Type t, string name, int argCount)
	{
		// The search walks from the script's type up through its bases. DeclaredOnly makes each
		// level list only its own methods, so a derived declaration wins, and the first match by
		// name and argument count is taken.
		for (; t != null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name == name && m.GetParameters().Length == argCount) {
					return m;
				}
			}
		}
		return null;
	}

	static object Convert(string arg, Type type)
	{
		if (type.IsEnum) {
			// Enum.Parse accepts a member name or a numeric string.
			return Enum.Parse(type, arg);
		}
		if (type == typeof(bool)) {
			return bool.Parse(arg);
		}
		if (type == typeof(string) || type == typeof(object)) {
			return arg;
		}
		// Other types go through ChangeType with the invariant culture, so "0.5" reads as a half
		// on any system locale.
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	static float Number(string s)
	{
		// The invariant culture makes "." the decimal point for every number a command takes.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
