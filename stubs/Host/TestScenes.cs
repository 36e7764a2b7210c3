// The team's test scenes (Welnolio, Zaldatia, Ralravik), built in code as their .tscn files would
// hold them.
using Godot;
using TheMisinformantV;
using Welnolio;

namespace Host
{
    public static partial class Scenes
    {
        private static Node WelnolioMenu() => N<M_MainMenu>("M_MainMenu",
            N<VBoxContainer>("MenuButtons", Btn("NewGameButton", "New game"), Btn("LeaderboardsButton", "Leaderboards"),
                Btn("CreditsButton", "Credits"), Btn("ExitButton", "Exit")),
            Btn("SettingsButton", "Settings"));

        private static Node WelnolioGame() => N<M_Game>("M_Game", N<Godot.Timer>("GameTimer"),
            N<Control>("UI", N<Label>("TimeLabel"), Btn("ContinueButton", "Continue")));

        private static Node Zaldatia()
        {
            var root = N<Node2D>("Zaldatia",
                N<ButtonScript>("ButtonScript",
                    N<Sprite2D>("ArticleSprite"),
                    N<HBoxContainer>("ButtonContainer", Btn("Accept"), Btn("Reject"), Btn("Edit")),
                    N<HBoxContainer>("EditOptionsContainer", Btn("Option1"), Btn("Option2"), Btn("Option3"))),
                N<global::CheckBox>("CheckBox"),
                Slider<global::MasterSlider>("MasterSlider"), Slider<global::MusicSlider>("MusicSlider"), Slider<global::FxSlider>("FxSlider"),
                new WebsiteButton { Name = "WebsiteButton", Text = "Website" });
            foreach (var field in new[] { "ArticleSprite", "ButtonContainer", "EditOptionsContainer" })
                Export(root, "ButtonScript", field, root.GetNode("ButtonScript/" + field));
            Pressed(root, "ButtonScript", ("ButtonContainer/Accept", "OnAcceptPressed"), ("ButtonContainer/Reject", "OnRejectPressed"),
                ("ButtonContainer/Edit", "OnEditPressed"), ("EditOptionsContainer/Option1", "OnEditOptionPressed"),
                ("EditOptionsContainer/Option2", "OnEditOptionPressed"), ("EditOptionsContainer/Option3", "OnEditOptionPressed"));
            On(root, "WebsiteButton", "pressed", "WebsiteButton", "OnButtonPressed");
            return root;
        }

        private static Node RalravikNewspaper()
        {
            var root = N<RalravikNewspaperScene>("RalravikNewspaperScene", N<AnimationPlayer>("AnimationPlayer"));
            Export(root, ".", "_ani", root.GetNode("AnimationPlayer"));
            AtEnd(root, "AnimationPlayer", "Newspaper_Down_ani", ".", "DestroyNewspaper");
            return root;
        }

        private static Node Ralravik()
        {
            var root = N<Node2D>("Ralravik",
                N<RalravikTestiPaska>("RalravikTestiPaska"),
                N<RalravikStampAni>("StampAni", N<Sprite2D>("Stamper"), N<AnimationPlayer>("AnimationPlayer")),
                Btn("SpawnButton", "Spawn"), Btn("StampButton", "Stamp"), Btn("DespawnButton", "Despawn"),
                N<RalravikLightBounce>("Light"),
                N<RalravikLogoFlicker>("Logo", N<AnimationPlayer>("AnimationPlayer"), N<Godot.Timer>("Timer")),
                N<RalravikTopUi>("TopUi", N<TextureRect>("Icon1"), N<TextureRect>("Icon2")));
            // The newspaper field receives a PackedScene built by RalravikNewspaper, where Godot
            // would load a .tscn resource; stamperScene receives the StampAni node that is already
            // in this tree.
            Export(root, "RalravikTestiPaska", "newspaper", Scene(RalravikNewspaper));
            Export(root, "RalravikTestiPaska", "stamperScene", root.GetNode("StampAni"));
            Stamper(root, "StampAni", "Stamps");
            foreach (var (button, method) in new[] { ("SpawnButton", "SpawnNewspaper"), ("StampButton", "StampPaper"), ("DespawnButton", "DespawnNewspaper") })
                On(root, button, "pressed", "RalravikTestiPaska", method);
            Light(root, "Light");
            Flicker(root, "Logo");
            Export(root, "TopUi", "icons", new GodotObject[] { root.GetNode("TopUi/Icon1"), root.GetNode("TopUi/Icon2") });
            return root;
        }
    }
}
