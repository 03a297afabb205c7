using System.Collections.Generic;

/// <summary>
/// The stack of enabled input contexts: the back key goes to the topmost one only.
/// </summary>
public static class InputContextManager
{
	static readonly List<InputContextComponent> contexts = new List<InputContextComponent>();

	public static void ClearContexts()
	{
		contexts.Clear();
	}

	internal static void Push(InputContextComponent context)
	{
		contexts.Remove(context);
		contexts.Add(context);
	}

	internal static void Remove(InputContextComponent context)
	{
		contexts.Remove(context);
	}

	internal static bool IsTop(InputContextComponent context)
	{
		return contexts.Count > 0 && contexts[contexts.Count - 1] == context;
	}
}
