using Godot;

namespace TheMisinformant
{
    public partial class OptionsMenu : Control
    {
        private SceneManager sceneManager;  // Referencia al SceneManager
        private SceneReferences sceneReferences;  // Referencia a SceneReferences

        public override void _Ready()
        {
            // Obtener el botón mainMenuButton y conectarlo
            Button mainMenuButton = GetNode<Button>("TextureRect/Button");
            // The button at "TextureRect/Button" returns to the main menu. Both managers are
            // looked up afterwards, but the handler only runs on a later press, by which time they
            // are set.
            mainMenuButton.Pressed += MainMenuButtonPressed;

            // Obtener el nodo SceneManager
            sceneManager = GetNode<SceneManager>("/root/SceneManager");
            // Obtener el nodo SceneReferences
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

        // Acción cuando se presiona el botón "NothingButton"
        private void NothingButtonPressed()
        {
            GD.Print("Nothing happens!");
        }

        // Acción cuando se presiona el botón "MainMenuButton"
        private void MainMenuButtonPressed()
        {
            // Both references are needed, because the target scene comes from SceneReferences and
            // SceneManager performs the switch. If either is missing, the press only logs an
            // error.
            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("Main menu opened!");
                sceneManager.ChangeScene(sceneReferences.mainMenu);  // Cambiar a la escena del menú principal desde SceneReferences
            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to Main menu.");
            }
        }
    }
}
