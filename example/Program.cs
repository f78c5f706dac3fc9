// The start: plays what the scripts do on the scene and prints what is seen and heard.
using System.Linq;
using UnityEngine;
using static UnityEngine.EngineLoop;
using static System.Console;

var s = new Scene();
// heard counts the clips already printed, so each Show lists only sounds played since the previous
// one.
var (ui, player, room, heard) = (s.ui, s.player, s.room, 0);
string Triggers(Animator animator) => string.Join(" ", animator.triggers);
void Show(string step, string seen)
{
    // Each entry is the clip's name and the volume it was played at.
    var sounds = s.audio.effectsSource.played.Skip(heard).Select(p => $"{p.clip.name} {p.volume}");
    heard = s.audio.effectsSource.played.Count;
    WriteLine($"{step}: {seen}; sounds [{string.Join(", ", sounds)}]");
}
// Axes keep their values after Run, so each Walk sets both; Run(1) plays 50 frames of 0.02 s.
void Walk(float x, float y, float seconds)
{
    Input.SetAxis("Horizontal", x);
    Input.SetAxis("Vertical", y);
    Run(seconds);
    Show($"Walk ({x}, {y}) {seconds} s", $"at {player.transform.position}, facing right {player.playerRenderer.flipX}");
}

// Awake already ran in AddComponent; this frame calls every Start, so the first Show sees the
// scene as it opens.
Frame();
Show("Start", $"fade {Triggers(ui.fadeAnimator)}, prompt {ui.promptImage.enabled}, game-over {ui.gameOverButtons.activeSelf}, victory {ui.victoryButton.activeSelf}, exit door {Triggers(room.doorExitAnimator)}");
Walk(1, 1, 1);
Walk(-1, 0, 0.5f);

// Z counts as down in the next frame only, so pushing is read right after it; the 12 frames of
// Run(0.24f) then pass the fifth of a second a push lasts.
Input.PressKey(KeyCode.Z);
Frame();
var pushing = s.gm.playerPressedPush;
Run(0.24f);
Show("Push (Z)", $"animator {Triggers(player.playerAnimator)}, pushing {pushing}, 0.2 s later {s.gm.playerPressedPush}");

// No physics runs, so entering the room is a trigger message sent by hand with the player's
// collider.
room.gameObject.SendMessage("OnTriggerEnter2D", s.playerCollider);
// Moving a block away lets the reset show that it puts blocks back.
s.blocks[0].transform.position = new Vector3(4, 4, 0);
Input.PressKey(KeyCode.R);
// 55 frames; the fade and door triggers pile up in the animators' lists.
Run(1.1f);
Show("Enter the room, R, 1 s later", $"entrance {Triggers(room.doorEntranceAnimator)}, player at {player.transform.position}, blocks at {string.Join(" ", s.blocks.Select(b => b.transform.position))}, fade {Triggers(ui.fadeAnimator)}");
Run(1);

// Both blocks enter the room switch, which the tests expect to count once.
foreach (var block in s.blocks) s.roomSwitch.gameObject.SendMessage("OnTriggerEnter2D", block);
Run(0.2f);
Show("Two blocks onto the room switch", $"active {room.activeSwitches} of {room.numSwitches}, sparks {s.roomSwitch.sparkEffect.sparksParticleSystem.particleCount}, exit door {Triggers(room.doorExitAnimator)}");
// blocks[1] stays on the room switch while it also enters the level switch.
s.roomSwitch.gameObject.SendMessage("OnTriggerExit2D", s.blocks[0]);
s.levelSwitch.gameObject.SendMessage("OnTriggerEnter2D", s.blocks[1]);
Run(0.2f);
Show("A block off it, onto the level switch", $"room active {room.activeSwitches}, activated {s.levelSwitch.activated}, in room {s.gm.activeSwitchesInRoom}, sparks {s.levelSwitch.sparkEffect.sparksParticleSystem.particleCount}");
// Shown with no frame run, as the switch state changes on the message itself.
s.levelSwitch.gameObject.SendMessage("OnTriggerExit2D", s.blocks[1]);
Show("Off it", $"activated {s.levelSwitch.activated}, in room {s.gm.activeSwitchesInRoom}");

// true asks for the prompt once the text is typed out.
ui.SetDialogueText(s.puzzle.puzzleDialogue, true);
Run(2);
Show("Puzzle dialogue", $"'{ui.dialogueText.text}' finished {ui.textFinished}, prompt {ui.promptImage.enabled}");

// New dialogue is added to the shown text, so clearing it leaves only the caught dialogue.
ui.dialogueText.text = "";
player.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = s.enemy });
Show("Caught", $"can move {s.gm.playerCanInteract}, fade {Triggers(ui.fadeAnimator)}, message {ui.messageObject.activeSelf}");
// 180 frames, past the 3.58 s after which the tests find the game-over state.
Run(3.6f);
Show("3.5 s later", $"'{ui.dialogueText.text}' {ui.dialogueText.alignment} size {ui.dialogueText.fontSize}, muted {s.audio.effectsSource.mute}, game-over {ui.gameOverButtons.activeSelf}, player gone {player == null}");
