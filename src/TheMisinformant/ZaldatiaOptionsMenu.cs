/*
 * Runs the options screen: on ready it starts the menu music, hooks up the main-menu button and
 * caches two nodes from the tree root. The button handler later uses both cached nodes to switch
 * scenes.
 */
using Godot;

namespace TheMisinformant
{
	public partial class ZaldatiaOptionsMenu : Control
	{
        private SceneManager sceneManager;
        private SceneReferences sceneReferences;

        public override void _Ready()
		{
            AudioController.Instance.PlayMusic("MenuMusic");

            // Connect the button signals to their respective methods
            Button mainMenu = GetNode<Button>("TextureRect/Button");
            mainMenu.Pressed += MainMenuButtonPressed;

            // Absolute paths from /root, so these lookups work wherever this menu sits in the
            // tree.
            sceneManager = GetNode<SceneManager>("/root/SceneManager");
            sceneReferences = GetNode<SceneReferences>("/root/SceneReferences");

            if (sceneManager != null)
            {
                GD.Print("SceneManager found.");
            }
            else
            {
                GD.PrintErr("SceneManager not found.");
            }

            if (sceneReferences != null)
            {
                GD.Print("SceneReferences found.");
            }
            else
            {
                GD.PrintErr("SceneReferences not found.");
            }
        }

		private void NothingButtonPressed()
		{
			GD.Print("Nothing happens!");
		}

        private void MainMenuButtonPressed()
        {
            // Both are required: sceneReferences supplies the target scene and sceneManager
            // performs the switch, so a missing one only logs an error.
            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("Main menu opened!");
                sceneManager.ChangeScene(sceneReferences.mainMenu);
            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to Main menu.");
            }
        }
    }
}
