using System;
using UnityEngine;

public static class ApplicationExt
{
	/// <summary>
	/// Opens the mail app through a mailto: URL.
	/// </summary>
	public static void OpenMail(string to, string subject, string body)
	{
		Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
	}
}
