using Godot;
using System;
using System.Threading.Tasks;
using TheMisinformant;

namespace TheMisinformant
{
    public partial class GameScene : Node
    {

        /// <summary>
        /// Optional: only instantiated when the SettingsManager autoload has PlayTutorial set; if
        /// it is unset while PlayTutorial is on, _Ready returns before the buttons, report
        /// container and music are set up.
        /// </summary>
        [Export]
        public PackedScene tutorialScene;
        private Control _tutorialInstance;

        [Export]
        public PackedScene newspaperScene;

        [Export]
        public PackedScene monthlyReportScene;

        /// <summary>
        /// Set while Newspaper_Up_ani is still playing, so OnAnimationFinished chains straight into
        /// Newspaper_Down_ani instead of finishing the cycle.
        /// </summary>
        private bool waitingForNewspaperUp = false; // Track if we've played Newspaper_Up_ani
        /// <summary>
        /// Set while Newspaper_Down_ani plays; when it finishes, OnAnimationFinished calls
        /// OnNewspaperDownTimeout, which either spawns the next article or emits the report, loss
        /// or victory signal.
        /// </summary>
        private bool waitingForNewspaperDown = false; // Track if we've played Newspaper_Down_ani

        /// <summary>
        /// newspaperIsUp and newspaperIsDown are always flipped together, so exactly one of them is
        /// true; NewspaperDown uses them to decide whether to play the down animation or skip
        /// straight to OnNewspaperDownTimeout.
        /// </summary>
        public bool newspaperIsUp = false;
        public bool newspaperIsDown = true;
        /// <summary>
        /// Any one of these flags, or the matching *AlreadyTriggered flag, makes SpawnNewspaper
        /// return early, so no new article comes up while a report or ending is pending.
        /// </summary>
        public bool isMonthlyReportActive = false;
        public bool haveYouWonOrLost = false;
        public bool isEndingLossActive = false;
        public bool isEndingVictoryActive = false;
        public bool gameButtonVisibilityTriggered = false;

        /// <summary>
        /// Guards that make each completion signal emit at most once. Only reportAlreadyTriggered
        /// is ever reset (in OnMonthlyReportDownTimeout); the loss and victory guards stay set for
        /// the rest of the scene.
        /// </summary>
        public bool reportAlreadyTriggered = false;
        public bool lossAlreadyTriggered = false;
        public bool victoryAlreadyTriggered = false;

        private Node2D _newspaperInstance;
        private Node2D _monthlyReportInstance;
        [Export]
        public Node2D stamperScene; // The 'Stamper' root Node2D from the 'newspaper' scene

        /// <summary>
        /// Emitted from OnNewspaperDownTimeout once the paper is fully down, so a listener can
        /// start the report or ending only after the lowering animation has ended.
        /// </summary>
        [Signal] public delegate void NewspaperDownCompleteReportEventHandler();
        [Signal] public delegate void NewspaperDownCompleteLossEventHandler();
        [Signal] public delegate void NewspaperDownCompleteVictoryEventHandler();

        private Timer _stampTimer;
        private Timer _downTimer;

        private GameSceneButtons gameSceneButtons;
        private Button Button;
        private Button Button2;
        private Button Button3;
        private Button continueButton;
        private HBoxContainer reportButtons;

        /// <summary>
        /// Shared by the newspaper and monthly report watchers. The newspaper watcher is always the
        /// same method Callable, so IsConnected finds it and a second call never connects it twice.
        /// </summary>
        private Callable _onAnimationFinishedCallable;

        private TopUi topUI;

        [Export]
        public Sprite2D trophy;

        public override void _Ready()
        {
            // Dereferenced without a null check, so the trophy export must be assigned in the
            // scene or _Ready throws.
            trophy.Visible = false;

            // The instance is still null at this point in _Ready, so this check never prints on a
            // fresh load.
            if (_newspaperInstance is not null && _newspaperInstance.GetParent() is not null)
            {
                GD.Print("Newspaper instance found.");
            }

            if (newspaperScene == null)
            {
                GD.PrintErr("Newspaper scene not assigned!");
                return;
            }


            // Instantiate newspaper
            _newspaperInstance = newspaperScene.Instantiate<Node2D>();

            // Add to the scene (CRASH FIX)
            GetParent().CallDeferred("add_child", _newspaperInstance);

            // add_child is deferred, so the newspaper is not in the tree yet. SetupNewspaper runs
            // in this same call and reaches its child nodes directly, not through the tree.
            GD.Print("Newspaper spawned!");


            // Absolute path: SettingsManager must be registered as an autoload or GetNode throws.
            var settings = GetNode<SettingsManager>("/root/SettingsManager");

            if (settings.PlayTutorial) // If "Play Tutorial?" is checked
            {
                GD.Print("Tutorial should be played!");

                if (tutorialScene == null)
                {
                    GD.PrintErr("Tutorial scene not assigned!");
                    return;
                }

                // Instantiate tutorial
                _tutorialInstance = tutorialScene.Instantiate<Control>();

                // Add to the scene (CRASH FIX)
                GetParent().CallDeferred("add_child", _tutorialInstance);

                GD.Print("Tutorial spawned!");


                // Wait one frame to ensure the tutorial is properly loaded
                CallDeferred(nameof(StartTutorialOnInstance));
            }
            else
            {
                // Ok we don't play the tutorial, so just get ready and start the game
                SetGame();
            }


            // This absolute path assumes the root child is named "GameScene" and holds the same
            // buttons node reached relatively below.
            gameSceneButtons = GetTree().Root.GetNode<GameSceneButtons>("GameScene/GameSceneButtonsCanvas/GameSceneButtons");


            // Get buttons for animation
            Button = GetNode<Button>("GameSceneButtonsCanvas/GameSceneButtons/ButtonContainer/Button");
            // Button, Button2 and Button3 are disabled while the paper rises and re-enabled 1.5
            // seconds later by AwaitButtonEnable.
            Button2 = GetNode<Button>("GameSceneButtonsCanvas/GameSceneButtons/ButtonContainer/Button2");
            Button3 = GetNode<Button>("GameSceneButtonsCanvas/GameSceneButtons/ButtonContainer/Button3");

            continueButton = GetNode<Button>("GameSceneButtonsCanvas/GameSceneButtons/ContinueButton");

            reportButtons = GetNode<HBoxContainer>("GameSceneButtonsCanvas/GameSceneButtons/ReportButtonContainer");
            // Report buttons start hidden; AwaitContinueEnable fades them in after a monthly
            // report comes up.
            reportButtons.Visible = false;

            StartMusic();
        }

        private void StartTutorialOnInstance()
        {
            if (_tutorialInstance is TutorialManager tutorial)
            {
                tutorial.StartTutorial(); // Calls TutorialManager.cs
                GD.Print("StartTutorial() called.");
            }
            else
            {
                GD.PrintErr("TutorialManager script not found on tutorial instance!");
            }
        }

        public async void StartMusic()
        {
            // Stop what is playing first, then wait 0.4 s so game music does not overlap the
            // previous track.
            AudioController.Instance.PlayAmbience("Stop");
            AudioController.Instance.PlayMusic("Stop");
            await ToSignal(GetTree().CreateTimer(0.4), "timeout");
            AudioController.Instance.PlayMusic("GameMusic");
        }

        public void SetGame()
        {
            SetupNewspaper();
            SetupMonthlyReport();
            GD.Print("GameScene is ready.");

            // Avoid mangled timing (CRASH FIX)
            CallDeferred(nameof(StartGame));

        }

        public async void StartGame() // (CRASH FIX)
        {
            // 1.5 s delay before the month timer starts and the first article rises; GetNodeOrNull
            // on the calendar is then used without a null check, so the node must exist.
            await ToSignal(GetTree().CreateTimer(1.5), "timeout");
            var calendar = GetNodeOrNull<MonthTimer>("TopUI/BG/Calendar");
            // The calendar starts first; SpawnNewspaper then fetches the first article.
            calendar.StartMonthTimer();
            GD.Print("MonthTimer node got in SetGame."); //start game from MonthTimer cs
            SpawnNewspaper(); // Call new Newspaper scene.
            // Buttons are hidden during play and shown again when a report or ending takes over.
            gameSceneButtons.ToggleButtonVisibility(false);
        }

        public void VictoryOrLoss() // In addition what already gets call from MonthTimer.cs script
        {
            // Once true, SpawnNewspaper never raises another article.
            haveYouWonOrLost = true;
        }

        public void SetupNewspaper()
        {
            // Pass references to 'Stamper' SCENE
            if (stamperScene is StampAni stampAni) // Check if stamperScene has StampAni script
            {
                stampAni.SetNewspaper(_newspaperInstance);
                GD.Print("Newspaper reference set in stamperScript!");
            }
            else
            {
                GD.PrintErr("No StampAni script found on stamperScene!");
            }

            // Clears any stamps left from a previous article before the articles are loaded.
            RemoveStamps();

            var reader = _newspaperInstance.GetNode<NewspaperReader>("NewspaperReader");
            if (reader != null)
            {
                reader.LoadArticles(); // Load original articles
            }
        }

        public void SpawnNewspaper()
        {

            // Any pending report or ending blocks a new article. This check repeats the guards in
            // OnNewspaperDownTimeout because OnMonthlyReportDownTimeout also calls this method.
            if (isMonthlyReportActive || isEndingLossActive || isEndingVictoryActive || reportAlreadyTriggered || haveYouWonOrLost || lossAlreadyTriggered || victoryAlreadyTriggered)
                return;

            // Disabled for the rise; AwaitButtonEnable turns them back on after 1.5 s, which has
            // to cover the length of Newspaper_Up_ani.
            Button.Disabled = true;
            Button2.Disabled = true;
            Button3.Disabled = true;

            // Fetch articles from NewspaperReader.
            var reader = _newspaperInstance.GetNode<NewspaperReader>("NewspaperReader");
            if (reader != null)
            {
                GD.Print("NewspaperReader found.");
                reader.ShowNextArticle();
            }
            else
            {
                GD.PrintErr("No NewspaperReader found in newspaper scene!");
            }

            // Play 'newspaperUp' animation
            var animPlayer = _newspaperInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
            if (animPlayer != null)
            {
                AudioController.Instance.PlayPaper1();
                animPlayer.Play("Newspaper_Up_ani"); // Make sure this matches the AnimationPlayer node
                GD.Print("Newspaper Up animation started!");


                GD.Print($"NewspaperIsDown boolean before up_ani: {newspaperIsDown}");
                newspaperIsDown = false;
                GD.Print($"NewspaperIsDown boolean after up_ani: {newspaperIsDown}");

                GD.Print($"NewspaperIsUp boolean before up_ani: {newspaperIsUp}");
                newspaperIsUp = true;
                GD.Print($"NewspaperIsUp boolean after up_ani: {newspaperIsUp}");
            }
            else
            {
                GD.PrintErr("No Up AnimationPlayer found in newspaper scene!");
            }


            // Fire-and-forget: the returned Task is not awaited, so the buttons re-enable even if
            // the newspaper is lowered first, unless a report or ending is pending by then.
            AwaitButtonEnable();
        }

        private async Task AwaitButtonEnable()
        {
            await ToSignal(GetTree().CreateTimer(1.5), "timeout");

            // A report or ending that came up meanwhile keeps them disabled.
            if (isMonthlyReportActive || isEndingLossActive || isEndingVictoryActive)
                return;

            //Buttons deactivate only for the newspaper-up-animation duration.
            Button.Disabled = false;
            Button2.Disabled = false;
            Button3.Disabled = false;
        }

        public Node2D GetNewspaperInstance() //From monthtimer
        {
            return _newspaperInstance;
        }
        /// <summary>
        /// Called 2 s after a stamp. It sorts four states: up and idle (play down), already down
        /// and idle (finish now), rising (queue down after up), or already lowering (wait for it to
        /// end).
        /// </summary>
        public void NewspaperDown()
        {
            if (isMonthlyReportActive || isEndingLossActive || isEndingVictoryActive)
            {
                // If a report or ending is pending, the buttons are shown once and stamping is
                // blocked before the paper is lowered.
                if (!gameButtonVisibilityTriggered)
                {
                    gameButtonVisibilityTriggered = true;
                    gameSceneButtons.ToggleButtonVisibility(true);
                }

                Button.Disabled = true;
                Button2.Disabled = true;
                Button3.Disabled = true;
            }


            // Play 'newspaperDown' animation
            var animPlayer = _newspaperInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
            if (animPlayer != null)
            {
                // Normal path: the paper is up and nothing is animating.
                if (!animPlayer.IsPlaying() && newspaperIsUp)
                {
                    AudioController.Instance.PlayPaper1();
                    // If animation has finished or hasn't been played yet, we start the animation
                    animPlayer.Play("Newspaper_Down_ani");
                    GD.Print("Newspaper Down animation started!");
                    // OnAnimationFinished sees this flag and calls OnNewspaperDownTimeout when the
                    // down animation ends.
                    waitingForNewspaperDown = true;  // Mark that we're waiting for the 'Down' animation to finish

                    GD.Print($"Now playing: {animPlayer.CurrentAnimation} {animPlayer.IsPlaying()}");

                    GD.Print($"NewspaperIsUp boolean before down_ani: {newspaperIsUp}");
                    newspaperIsUp = false;
                    GD.Print($"NewspaperIsUp boolean after down_ani: {newspaperIsUp}");

                    GD.Print($"NewspaperIsDown boolean before down_ani: {newspaperIsDown}");
                    newspaperIsDown = true;
                    GD.Print($"NewspaperIsDown boolean after down_ani: {newspaperIsDown}");

                    // Connect the animation_finished signal to know when the animation finishes
                    _onAnimationFinishedCallable = new Callable(this, nameof(OnAnimationFinished));
                    if (animPlayer is not null)
                    {
                        // Check if the signal is already connected, and avoid reconnecting
                        if (!animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                        {
                            animPlayer.Connect("animation_finished", _onAnimationFinishedCallable);
                            GD.Print("Connected 'animation_finished' to OnAnimationFinished method. On 'newspaperIsUp'");
                        }
                        else
                        {
                            GD.Print("Signal was already connected. On 'newspaperIsUp'");
                        }
                    }

                }
                else if (!animPlayer.IsPlaying() && newspaperIsDown) // This was the only working way to make 'newspaperDownComplete' signal work like I wanted.
                {
                    OnNewspaperDownTimeout();
                }
                else if (animPlayer.IsPlaying() && animPlayer.CurrentAnimation == "Newspaper_Up_ani")
                {
                    // If 'Newspaper_Up_ani' is already playing, we wait for it to finish before playing 'Newspaper_Down_ani'
                    waitingForNewspaperUp = true;  // Mark that we're waiting for the 'Up' animation to finish
                    GD.Print("Newspaper Up animation is playing, waiting for it to finish...");
                    GD.Print($"Now playing: {animPlayer.CurrentAnimation} {animPlayer.IsPlaying()}");

                    // Connect the animation_finished signal to know when 'Up'(newspaperIsUp) animation finishes
                    _onAnimationFinishedCallable = new Callable(this, nameof(OnAnimationFinished));

                    if (animPlayer is not null)
                    {
                        // Check if the signal is already connected, and avoid reconnecting
                        if (!animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                        {
                            animPlayer.Connect("animation_finished", _onAnimationFinishedCallable);
                            GD.Print("Connected 'animation_finished' to OnAnimationFinished method. On 'Up_ani'");
                        }
                        else
                        {
                            GD.Print("Signal was already connected. On 'Up_ani'");
                        }
                    }
                }
                else if (animPlayer.IsPlaying() && animPlayer.CurrentAnimation == "Newspaper_Down_ani") // In case 'newspaperdown' finished before 'stampAni' end
                {
                    // If 'newspaperIsDown' is already playing, we wait for it to finish before OnNewspaperDownTimeout();
                    waitingForNewspaperDown = true;  // Mark that we're waiting for the 'Down' animation to finish
                    GD.Print("Newspaper Down animation is already playing, waiting for it to finish...");

                    GD.Print($"Now playing: {animPlayer.CurrentAnimation} {animPlayer.IsPlaying()}");

                    // Connect the animation_finished signal to know when the 'Down' animation finishes
                    _onAnimationFinishedCallable = new Callable(this, nameof(OnAnimationFinished));

                    if (animPlayer is not null)
                    {
                        // Check if the signal is already connected, and avoid reconnecting
                        if (!animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                        {
                            animPlayer.Connect("animation_finished", _onAnimationFinishedCallable);
                            GD.Print("Connected 'animation_finished' to OnAnimationFinished method. On 'Down_ani'");
                        }
                        else
                        {
                            GD.Print("Signal was already connected. On 'Down_ani'");
                        }
                    }
                }
            }
            else
            {
                GD.PrintErr("No AnimationPlayer found in newspaper scene! (OnNewspaperDown method)");
            }
        }
        public void OnAnimationFinished(string animName)
        {
            var animPlayer = _newspaperInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");

            // The up branch is checked first: this flag switches to waitingForNewspaperDown so the
            // next finish signal completes the cycle.
            if (animPlayer != null && waitingForNewspaperUp)
            {
                waitingForNewspaperUp = false;  // Reset flag for 'Up' animation
                waitingForNewspaperDown = true;  // Set flag to wait for the 'Down' animation to finish

                // Disconnect 'animation_finished' watcher
                if (animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                {
                    // Disconnected before reconnecting so each animation end calls this handler
                    // only once.
                    animPlayer.Disconnect("animation_finished", _onAnimationFinishedCallable);
                    GD.Print("Disconnected animation_finished before reconnecting for Newspaper_Down_ani.");
                }

                // Now that 'Up' animation has finished, we can start the 'Down' animation
                AudioController.Instance.PlayPaper1();
                animPlayer.Play("Newspaper_Down_ani");
                GD.Print("Newspaper Down animation started after 'Up' animation.");
                GD.PrintErr($"[ERROR CHECK] Now playing: {animName} {animPlayer.IsPlaying()}");

                // Reconnect to track when the 'Down' animation is finished
                _onAnimationFinishedCallable = new Callable(this, nameof(OnAnimationFinished));

                if (animPlayer is not null)
                {
                    // Check if the signal is already connected, and avoid reconnecting
                    if (!animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                    {
                        animPlayer.Connect("animation_finished", _onAnimationFinishedCallable);
                        GD.Print("Connected 'animation_finished' to OnAnimationFinished method. On 'Down_ani'");
                    }
                    else
                    {
                        GD.Print("Signal was already connected. On 'Down_ani'");
                    }
                }


                GD.Print($"NewspaperIsUp boolean before down_ani: {newspaperIsUp}");
                newspaperIsUp = false;
                GD.Print($"NewspaperIsUp boolean after down_ani: {newspaperIsUp}");

                GD.Print($"NewspaperIsDown boolean before down_ani: {newspaperIsDown}");
                newspaperIsDown = true;
                GD.Print($"NewspaperIsDown boolean after down_ani: {newspaperIsDown}");

            }
            else if (animPlayer != null && waitingForNewspaperDown) // Called because new animation started so we wait it to end
            {
                waitingForNewspaperDown = false;  // Done 'Down' animation

                // Disconnect 'animation_finished' watcher
                if (animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                {
                    animPlayer.Disconnect("animation_finished", _onAnimationFinishedCallable);
                    GD.Print("Disconnected animation_finished from OnAnimationFinished. (waitingForNewspaperDown)");

                }

                OnNewspaperDownTimeout();
            }
        }

        public void OnNewspaperDownTimeout()
        {

            RemoveStamps();

            // Only one outcome is handled per call, in this order: report, then loss, then
            // victory. Each one emits its signal only once.
            if (isMonthlyReportActive && !reportAlreadyTriggered)
            {
                reportAlreadyTriggered = true;

                if (!gameButtonVisibilityTriggered)
                {
                    gameButtonVisibilityTriggered = true;
                    gameSceneButtons.ToggleButtonVisibility(true);
                }

                Button.Disabled = true;
                Button2.Disabled = true;
                Button3.Disabled = true;

                GD.Print("Monthly report is active. Going back to MonthTimer.cs to call SpawnMonthlyReport.");

                // MonthTimer listens for this signal and spawns the report; the report is not
                // shown from here.
                EmitSignal(SignalName.NewspaperDownCompleteReport); // Instead of calling SpawnMonthlyReport() directly, we emit a signal so MonthTimer.cs can take care of it. MonthTimer.cs notices 'monthlyReportActive' so it takes care of the rest by itself.
            }
            else if (isEndingLossActive && !lossAlreadyTriggered)
            {
                lossAlreadyTriggered = true;

                if (!gameButtonVisibilityTriggered)
                {
                    gameButtonVisibilityTriggered = true;
                    gameSceneButtons.ToggleButtonVisibility(true);
                }

                Button.Disabled = true;
                Button2.Disabled = true;
                Button3.Disabled = true;

                GD.Print("Ending Loss is active. Going back to MonthTimer.cs to call Loss.");

                EmitSignal(SignalName.NewspaperDownCompleteLoss);
            }
            else if (isEndingVictoryActive && !victoryAlreadyTriggered)
            {
                victoryAlreadyTriggered = true;

                if (!gameButtonVisibilityTriggered)
                {
                    gameButtonVisibilityTriggered = true;
                    gameSceneButtons.ToggleButtonVisibility(true);
                }

                Button.Disabled = true;
                Button2.Disabled = true;
                Button3.Disabled = true;

                GD.Print("Ending Victory is active. Going back to MonthTimer.cs to call Victory.");

                EmitSignal(SignalName.NewspaperDownCompleteVictory);
            }
            else
            {
                // Otherwise the stamping loop continues with the next article, as long as no
                // report or ending is waiting.
                if (_newspaperInstance is not null && !reportAlreadyTriggered && !lossAlreadyTriggered && !victoryAlreadyTriggered)
                {
                    GD.Print("Spawning new newspaper...");
                    SpawnNewspaper();
                }
            }
        }



        public void StampPaper()
        {
            // Ensure we have a reference to the stamper SCENE (we have to refer StampAni.cs)
            if (stamperScene is StampAni stampAni)
            {
                stampAni.StartStampAni(); // Use the scene attached script to start the animation. LOGIC GOES TO -> STAMPANI.cs
                GD.Print("Stamping animation started!");

                // Create and configure the timer
                _stampTimer = new Timer();
                _stampTimer.OneShot = true;
                // 2 s lets the stamp animation play before the paper goes down.
                _stampTimer.WaitTime = 2.0f;
                AddChild(_stampTimer);
                _stampTimer.Connect("timeout", new Callable(this, nameof(OnStampTimerTimeout)));
                GD.Print("Starting stamp timer...");
                _stampTimer.Start();
            }
            else
            {
                GD.PrintErr("StampAni script not found on stamperScene!");
            }
        }


        public void OnStampTimerTimeout()
        {
            // Frees whatever timer _stampTimer holds now; if a second stamp started in the
            // meantime, that later timer is the one freed.
            _stampTimer.QueueFree(); // Remove from scene to save memory

            // Call newspaperDown function
            if (_newspaperInstance is not null)
            {
                NewspaperDown();
            }
        }

        public void RemoveStamps()
        {
            string[] stampNames = { "StampFake", "StampFix", "StampTruth" };

            foreach (string stampName in stampNames)
            {
                // Looks for stamps under a sibling named "NewspaperScene", so the newspaper root
                // must carry that name.
                var stampInstance = GetParent().GetNodeOrNull<Sprite2D>("NewspaperScene/" + stampName);
                if (stampInstance is not null)
                {
                    stampInstance.QueueFree(); // Remove from scene
                }
            }

            GD.Print("Stamps removed from newspaper");
        }


        public void SetupMonthlyReport()
        {
            // Remove instance if it exists so the new one isn't called during the previous functions.
            if (_monthlyReportInstance is not null && _monthlyReportInstance.GetParent() is not null)
            {
                _monthlyReportInstance.QueueFree();
                GD.Print("Old monthly report instance removed.");
            }


            if (monthlyReportScene == null)
            {
                GD.PrintErr("Monthly report scene not assigned!");
                return;
            }

            // Instantiate monthly report
            _monthlyReportInstance = monthlyReportScene.Instantiate<Node2D>();

            // Add to the scene (CRASH FIX)
            GetParent().CallDeferred("add_child", _monthlyReportInstance);

            GD.Print("Monthly report spawned!");


        }

        public async void SpawnMonthlyReport()
        {
            // Fetch MonthlyReportReader
            var MonthlyReportReader = _monthlyReportInstance.GetNode<MonthlyReportReader>("MonthlyReportReader");
            if (MonthlyReportReader != null)
            {
                GD.Print("MonthlyReportReader found.");
                MonthlyReportReader.OnReportFirstCalled();
            }
            else
            {
                GD.PrintErr("No MonthlyReportReader found in Monthly report instance scene!");
            }

            // Play the monthlyReport animation
            var animPlayer = _monthlyReportInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");

            if (animPlayer != null)
            {

                // Waits 0.3 s so this report does not start before the previous one.
                await ToSignal(GetTree().CreateTimer(0.3), "timeout"); // So that report doesn't start before the previous.

                animPlayer.Play("Report_Up_ani");
                GD.Print("Monthly report Up animation started!");

                // The animation holds its start for 1-2 frames, so the sound waits a moment.
                await ToSignal(GetTree().CreateTimer(0.2), "timeout"); // Animation holds its start for 1-2 frames, so the sound waits a moment.
                AudioController.Instance.PlayFX("Report");

                // This callable replaces the newspaper watcher in the shared field;
                // AwaitContinueEnable disconnects it through that field.
                _onAnimationFinishedCallable = Callable.From<StringName>((animName) =>
                {
                    if (animName == "Report_Up_ani")
                    {
                        GD.Print("Monthly report Up animation finished! Starting delay before enabling Continue button.");
                        AwaitContinueEnable();
                    }
                });

                if (!animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
                {
                    animPlayer.Connect("animation_finished", _onAnimationFinishedCallable);
                }

            }
            else
            {
                GD.PrintErr("No Up AnimationPlayer found in monthly report scene!");
            }
        }

        private async Task AwaitContinueEnable()
        {
            await ToSignal(GetTree().CreateTimer(0.5), "timeout");

            var fadeInContinue = GetNode<AnimationPlayer>("GameSceneButtonsCanvas/GameSceneButtons/AnimationPlayerContinueButton");
            fadeInContinue.Play("fade_in");

            var fadeInReports = GetNode<AnimationPlayer>("GameSceneButtonsCanvas/GameSceneButtons/AnimationPlayerReportButtons");
            fadeInReports.Play("fade_in");

            // 1.3 s lets the fade-in finish before Continue can be pressed.
            await ToSignal(GetTree().CreateTimer(1.3), "timeout");


            //Continue button enabled.
            continueButton.Disabled = false;
            GD.Print("Continue button enabled!");


            // Stop watching the report's 'Up' animation
            var animPlayer = _monthlyReportInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
            // No null check here; the report instance must still have its AnimationPlayer.
            if (animPlayer.IsConnected("animation_finished", _onAnimationFinishedCallable))
            {
                animPlayer.Disconnect("animation_finished", _onAnimationFinishedCallable);
                GD.Print("Disconnected animation_finished from OnAnimationFinished. (waitingForNewspaperDown)");

            }
        }

        public void MonthlyReportDown()
        {
            if (_monthlyReportInstance is not null)
            {


                // Animation watcher stupidly crashed down 'report_down_ani' so it had to be done completely differently.
                var animPlayer = _monthlyReportInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
                if (animPlayer != null)
                {
                    animPlayer.Play("Report_Down_ani");
                    GD.Print("Monthly report down animation started!");
                    AudioController.Instance.PlayFX("Report");

                    // Create and configure the timer
                    _downTimer = new Timer();
                    _downTimer.OneShot = true;
                    // A fixed 1 s timer stands in for an animation_finished watch, so
                    // Report_Down_ani is expected to end within that second.
                    _downTimer.WaitTime = 1.0f;
                    AddChild(_downTimer);
                    _downTimer.Connect("timeout", new Callable(this, nameof(OnMonthlyReportDownTimeout)));
                    GD.Print("Starting down timer...");
                    _downTimer.Start();
                }
                else
                {
                    GD.PrintErr("No Down AnimationPlayer found in monthly report scene!");
                }

                // All inputs, including Continue, are locked until the next newspaper is up.
                Button.Disabled = true;
                Button2.Disabled = true;
                Button3.Disabled = true;
                continueButton.Disabled = true;
            }

        }
        private void OnMonthlyReportDownTimeout()
        {
            _downTimer.QueueFree();

            // Check if instance is still valid before referring its functions.
            if (_monthlyReportInstance is not null)
            {
                isMonthlyReportActive = false;

                // Clearing both report flags lets the next month's report trigger and stops them
                // from blocking SpawnNewspaper below.
                reportAlreadyTriggered = false;

                // Spawn new newspaper after monthly report SCENE (30 days and all that jazz) is done.
                // SpawnNewspaper starts the animations
                SpawnNewspaper();

                // Hides buttons as newspaper goes up.
                gameSceneButtons.ToggleButtonVisibility(false);
                // Reset so the next report or ending shows the buttons again.
                gameButtonVisibilityTriggered = false;

            }
        }

        /// <summary>
        /// ref lets the caller's field be nulled as well; IsInstanceValid skips objects that are
        /// already freed.
        /// </summary>
        public void CleanupInstance(ref Node2D instance)
        {
            if (instance != null && GodotObject.IsInstanceValid(instance))
            {
                GD.Print($"Freeing instance: {instance.Name}");
                instance.QueueFree();
                instance = null; // Forcefully clear the reference
            }
        }

    }
}
