/*
 * Opens a fixed web page with the system's default handler when pressed.
 */
using Godot;

public partial class WebsiteButton : Button
{

	public void OnButtonPressed()
	{
		OS.ShellOpen("https://www.university.example/en/research/development-and-implementation-ai-education-methods-and-digital-tools-supporting-tackling");
	}
}
