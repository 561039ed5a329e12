// The console host: registers the levels, loads level 1 and runs commands read from standard input.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--pay") {
				FactoryLevel.payMethod = Enum.Parse<ItemMallManager.AndroidPayMethod>(args[++i]);
			} else if (args[i] == "--platform") {
				Application.platform = Enum.Parse<RuntimePlatform>(args[++i]);
			}
		}
		Levels.Register();
		// The level loads at the end of the first frame; the second starts its scripts.
		Application.LoadLevel(1);
		Engine.Frame();
		Engine.Frame();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			if (!Run(line)) {
				break;
			}
		}
	}

	// Runs one command line; false when the run should stop (quit, or the game quit).
	public static bool Run(string line)
	{
		string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return !Engine.quit;
		}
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
				Engine.Touch(Enum.Parse<TouchPhase>(w[1]), Number(w[2]), Number(w[3]), w.Length > 4 ? int.Parse(w[4]) : 0);
				Engine.Frame();
				break;
			case "tap":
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

	// send OBJECT METHOD [ARG...]: calls the method on each script of the object, as SendMessage finds it.
	static void Send(string[] w)
	{
		GameObject go = GameObject.Find(w[1]);
		if (go == null) {
			Engine.Print("send: no object " + w[1]);
			return;
		}
		int argCount = w.Length - 3;
		bool found = false;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
			MethodInfo m = FindMethod(mb.GetType(), w[2], argCount);
			if (m == null) {
				continue;
			}
			found = true;
			ParameterInfo[] ps = m.GetParameters();
			object[] values = new object[argCount];
			for (int i = 0; i < argCount; i++) {
				values[i] = Convert(w[3 + i], ps[i].ParameterType);
			}
			try {
				m.Invoke(mb, values);
			} catch (TargetInvocationException e) {
				Engine.Print("Exception in " + mb.GetType().Name + "." + m.Name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}
		if (!found) {
			Engine.Print("send: no method " + w[2] + " with " + argCount + " arguments on " + w[1]);
			return;
		}
		Engine.Frame();
	}

	static MethodInfo FindMethod(Type t, string name, int argCount)
	{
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
			return Enum.Parse(type, arg);
		}
		if (type == typeof(bool)) {
			return bool.Parse(arg);
		}
		if (type == typeof(string) || type == typeof(object)) {
			return arg;
		}
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
