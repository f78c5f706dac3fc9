/*
 * Checks the game's scripts by driving them through the engine loop: walking, pushing, being
 * caught, the puzzle room's doors and reset, both kinds of switch, dialogue typing, audio and
 * sparks. Each test inherits Scene, so xUnit builds a fresh scene for it, and the constructor then
 * plays one frame so every Start has run. Tests set axes and press keys through Input, advance
 * time with Frame and Run at 0.02 s a frame, and send trigger and collision messages by hand
 * because no physics runs. Results are read from recorded animator triggers, played clips and
 * particle counts. Singleton instances, Input axes, layers and Time.time are static and outlive a
 * scene, so the tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using static UnityEngine.EngineLoop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A test for each thing the scripts do, then the rules they rest on; each on a new scene.
public class JobTests : Scene
{
    /// <summary>
    /// That one frame calls every Start, so the opening FadeIn and the exit door's Close are
    /// already recorded when a test begins.
    /// </summary>
    public JobTests() => Frame();

    /// <summary>
    /// Clips are named after the Sounds values in Scene, so a name counts every play of one sound
    /// since this scene was built.
    /// </summary>
    int Heard(string sound) => audio.effectsSource.played.Count(p => p.clip.name == sound);
    string Text => ui.dialogueText.text;
    static void Enter(Component to, Collider2D other) => to.gameObject.SendMessage("OnTriggerEnter2D", other);
    static void Exit(Component from, Collider2D other) => from.gameObject.SendMessage("OnTriggerExit2D", other);
    /// <summary>
    /// A pressed key is cleared at the end of a frame, so it must be followed by exactly one Frame
    /// to be seen.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Frame();
    }

    [Fact]
    public void WalkIsNormalisedAndKeepsFacing()
    {
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", 1);
        Run(1);
        // Run(1) is 50 frames; with a (1, 1) input both coordinates come out equal at 1.39.
        Assert.Equal("(1.39, 1.39)", player.transform.position.ToString());
        Assert.Same(player.transform, gm.playerPosition);
        Input.SetAxis("Horizontal", 0);
        // A zero axis keeps the last facing; flipX true is facing right, false facing left.
        Frame();
        Assert.True(player.playerRenderer.flipX);
        Input.SetAxis("Horizontal", -1);
        Frame();
        Assert.False(player.playerRenderer.flipX);
        // With interaction off, neither a right input nor Z may change facing or start a push.
        gm.playerCanInteract = false;
        Input.SetAxis("Horizontal", 1);
        Press(KeyCode.Z);
        Assert.False(player.playerRenderer.flipX || gm.playerPressedPush);
    }

    [Fact]
    public void PushLastsAFifthOfASecond()
    {
        Press(KeyCode.Z);
        Assert.True(gm.playerPressedPush);
        Assert.Equal("Push", player.playerAnimator.triggers.Single());
        // 0.24 s is 12 frames, past the fifth of a second and clear of rounding in the summed
        // Time.time.
        Run(0.24f);
        Assert.False(gm.playerPressedPush);
    }

    [Fact]
    public void CaughtOnceByAnEnemy()
    {
        // Touching a block leaves the player free; only the enemy's collider counts as being
        // caught.
        player.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = blocks[0] });
        Assert.True(gm.playerCanInteract);
        // A nonzero velocity is set so that the later check shows it being cleared.
        player.playerRigidbody.velocity = new Vector2(1, 0);
        var hit = new Collision2D { collider = enemy };
        player.gameObject.SendMessage("OnCollisionEnter2D", hit);
        // A second hit must not fade, play or catch again.
        player.gameObject.SendMessage("OnCollisionEnter2D", hit);
        Assert.False(gm.playerCanInteract || ui.messageObject.activeSelf);
        Assert.Equal("FadeOut", ui.fadeAnimator.triggers.Last());
        Assert.Equal(1, Heard("PlayerCaught"));
        // 77 frames; the alignment and font size change by then, the caught text and game-over
        // 2.04 s later.
        Run(1.54f);
        Assert.Equal(0, player.playerRigidbody.velocity.x);
        Assert.Equal(TMPro.TextAlignmentOptions.Center, ui.dialogueText.alignment);
        Assert.Equal(46, ui.dialogueText.fontSize);
        Run(2.04f);
        Assert.Equal("You were caught.", Text);
        Assert.True(audio.effectsSource.mute && ui.gameOverButtons.activeSelf);
        // The player's GameObject is destroyed, and a destroyed object equals null.
        Assert.True(player == null);
    }

    [Fact]
    public void EnteringClosesTheEntranceOnce()
    {
        Assert.Equal("Close", room.doorExitAnimator.triggers.Single());
        // A block entering the room must not close the entrance; two player entries close it once.
        Enter(room, blocks[0]);
        Enter(room, playerCollider);
        Enter(room, playerCollider);
        Assert.Equal("Close", room.doorEntranceAnimator.triggers.Single());
        Assert.Equal(1, Heard("DoorClose"));
    }

    [Fact]
    public void ResetPutsPlayerAndBlocksBack()
    {
        Enter(room, playerCollider);
        player.transform.position = new Vector3(3, 3, 0);
        blocks[0].transform.position = new Vector3(4, 4, 0);
        Press(KeyCode.R);
        Assert.Equal(1, Heard("Reset"));
        Assert.Equal("FadeOut", ui.fadeAnimator.triggers.Last());
        // 52 frames: by now the player stands at the respawn point and the block is back at its
        // start of (1, 1).
        Run(1.04f);
        Assert.Equal("(0.00, -2.00)", player.transform.position.ToString());
        Assert.Equal("(1.00, 1.00)", blocks[0].transform.position.ToString());
        Assert.Equal("FadeIn", ui.fadeAnimator.triggers.Last());
        Run(1.04f);
        // After another 1.04 s the reset is over and R works a second time.
        Press(KeyCode.R);
        Assert.Equal(2, Heard("Reset"));
    }

    [Fact]
    public void RIsIgnoredBeforeEnteringDuringResetAndOnceTheExitIsOpen()
    {
        // Only the press at 582 counts: the first comes before entering, the one at 584 falls
        // within the reset, and the last comes once activeSwitches reaches the room's one switch.
        Press(KeyCode.R);
        Enter(room, playerCollider);
        Press(KeyCode.R);
        Run(0.5f);
        Press(KeyCode.R);
        Run(2);
        room.activeSwitches = 1;
        Frame();
        Press(KeyCode.R);
        Assert.Equal(1, Heard("Reset"));
    }

    [Fact]
    public void RoomSwitchCountsOnceEachWay()
    {
        // The player standing on the switch does not count; of two blocks only the first switches
        // it on.
        Enter(roomSwitch, playerCollider);
        Enter(roomSwitch, blocks[0]);
        Enter(roomSwitch, blocks[1]);
        Assert.Equal(1, room.activeSwitches);
        Assert.Equal(1, Heard("SwitchOn"));
        // 7 frames, enough for the sparks that come a tenth of a second after switching on.
        Run(0.14f);
        Assert.Equal(15, roomSwitch.sparkEffect.sparksParticleSystem.particleCount);
        // The switch stays on while a block remains on it and turns off only when the last one
        // leaves.
        Exit(roomSwitch, blocks[0]);
        Assert.Equal(1, room.activeSwitches);
        Exit(roomSwitch, blocks[1]);
        Assert.Equal(0, room.activeSwitches);
        Assert.Equal(1, Heard("SwitchOff"));
    }

    [Fact]
    public void ExitOpensOnce()
    {
        Enter(roomSwitch, blocks[0]);
        Frame();
        Exit(roomSwitch, blocks[0]);
        Enter(roomSwitch, blocks[0]);
        Frame();
        // Close comes from the opening frame; leaving and re-entering must not open the door a
        // second time.
        Assert.Equal(new[] { "Close", "Open" }, room.doorExitAnimator.triggers);
        Assert.Equal(1, Heard("DoorOpen"));
    }

    [Fact]
    public void LevelSwitchIsQuietOffDuringDialogue()
    {
        Enter(levelSwitch, blocks[0]);
        Enter(levelSwitch, blocks[1]);
        Exit(levelSwitch, blocks[1]);
        // Removing one of two blocks keeps it activated and counted once.
        Assert.True(levelSwitch.activated);
        Assert.Equal(1, gm.activeSwitchesInRoom);
        Assert.Equal(1, Heard("SwitchOn"));
        Run(0.14f);
        Assert.Equal(15, levelSwitch.sparkEffect.sparksParticleSystem.particleCount);
        Exit(levelSwitch, blocks[0]);
        Assert.False(levelSwitch.activated);
        // While dialogue is read, switching on and off again must leave the count at zero and play
        // no second SwitchOff.
        gm.readingDialogue = true;
        Enter(levelSwitch, blocks[0]);
        Exit(levelSwitch, blocks[0]);
        Assert.Equal(0, gm.activeSwitchesInRoom);
        Assert.Equal(1, Heard("SwitchOff"));
    }

    [Fact]
    public void DialogueBlipsWhileIdleAndPromptsOnlyWhenAsked()
    {
        ui.SetDialogueText("abcdef", false);
        Run(0.2f);
        Assert.Equal("abcdef", Text);
        Assert.True(ui.textFinished);
        Assert.False(ui.promptImage.enabled);
        Assert.Equal(2, Heard("TextBlip")); // 0.05 s clips, a letter each 0.02 s
        // The new text is added to what is already shown, and textFinished drops until it is
        // typed.
        ui.SetDialogueText("g", true);
        Assert.False(ui.textFinished);
        Run(0.1f);
        Assert.Equal("abcdefg", Text);
        Assert.True(ui.promptImage.enabled);
    }

    [Fact]
    public void StopsAndCommasPauseTenTimesLonger()
    {
        // With letterPause 0.1 s a stop or comma holds the next letter for 1 s: by 0.6 s 'a.'
        // shows, by 1.7 s 'a.b,' and by 2.4 s all of it.
        ui.letterPause = 0.1f;
        ui.SetDialogueText("a.b,c", false);
        Run(0.6f);
        Assert.Equal("a.", Text);
        Run(1.1f);
        Assert.Equal("a.b,", Text);
        Run(0.7f);
        Assert.Equal("a.b,c", Text);
    }

    [Fact]
    public void SceneStartHidesWhatIsSetAndFadesIn()
    {
        Assert.False(ui.gameOverButtons.activeSelf || ui.victoryButton.activeSelf || ui.promptImage.enabled);
        Assert.Equal("FadeIn", ui.fadeAnimator.triggers.Single());
        // A second UIManager gets rid of itself and leaves the first as instance.
        Assert.True(new GameObject("UI").AddComponent<UIManager>() == null);
        Assert.Same(ui, UIManager.instance);
        var scene = new Scene();
        // A scene whose buttons are null must still start and fade in.
        scene.ui.gameOverButtons = scene.ui.victoryButton = null;
        Frame();
        Assert.Equal("FadeIn", scene.ui.fadeAnimator.triggers.Single());
    }

    [Fact]
    public void PlaySoundAndMute()
    {
        // The volume given here is the one recorded with the clip.
        AudioManager.instance.PlaySound(Sounds.DoorOpen, 0.3f);
        var (clip, volume) = audio.effectsSource.played.Single();
        Assert.Equal(("DoorOpen", 0.3f), (clip.name, volume));
        AudioManager.instance.MuteSounds();
        Assert.True(audio.effectsSource.mute);
    }

    [Fact]
    public void SparksComeATenthOfASecondLater()
    {
        var sparks = levelSwitch.sparkEffect;
        sparks.StartCoroutine(sparks.EmitSparks(7));
        // 3 frames, under a tenth of a second: nothing yet; 4 more frames pass it.
        Run(0.06f);
        Assert.Equal(0, sparks.sparksParticleSystem.particleCount);
        Run(0.08f);
        Assert.Equal(7, sparks.sparksParticleSystem.particleCount);
    }

    [Fact]
    public void PuzzleAssetSetsTheRoom()
    {
        // The room takes its switch count from the puzzle asset, as Scene copies it.
        Assert.Equal(puzzle.numSwitches, room.numSwitches);
    }
}
