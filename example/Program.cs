// The start: plays the jobs in ../shared/JOBS.md on a scene built in code, through the engine
// stand-in's frame loop and input, and prints what a player would see and hear after each step.
using System.Linq;
using UnityEngine;
using static System.Console;

var s = Scene.Build();
var heard = 0;
string Triggers(Animator animator) => string.Join(" ", animator.triggers);
void Show(string step, string seen)
{
    var sounds = s.audio.effectsSource.played.Skip(heard).Select(p => $"{p.clip.name} {p.volume}");
    heard = s.audio.effectsSource.played.Count;
    WriteLine($"{step}: {seen}; sounds [{string.Join(", ", sounds)}]");
}

EngineLoop.Frame();
Show("Scene start", $"fade {Triggers(s.ui.fadeAnimator)}, prompt shown {s.ui.promptImage.enabled}, game-over buttons shown {s.ui.gameOverButtons.activeSelf}, victory button shown {s.ui.victoryButton.activeSelf}, exit door {Triggers(s.room.doorExitAnimator)}");

Input.SetAxis("Horizontal", 1);
Input.SetAxis("Vertical", 1);
EngineLoop.Run(1);
Show("Walk up-right 1 s", $"player at {s.player.transform.position}, facing right {s.player.playerRenderer.flipX}, GameManager sees {s.gm.playerPosition.position}");
Input.SetAxis("Horizontal", -1);
Input.SetAxis("Vertical", 0);
EngineLoop.Run(0.5f);
Input.SetAxis("Horizontal", 0);
EngineLoop.Run(0.1f);
Show("Walk left 0.5 s, then stop", $"player at {s.player.transform.position}, facing right {s.player.playerRenderer.flipX}");

Input.PressKey(KeyCode.Z);
EngineLoop.Frame();
Show("Push (Z)", $"pushing {s.gm.playerPressedPush}, player animator {Triggers(s.player.playerAnimator)}");
EngineLoop.Run(0.22f);
Show("0.2 s later", $"pushing {s.gm.playerPressedPush}");

s.room.gameObject.SendMessage("OnTriggerEnter2D", s.playerCollider);
Show("Enter the room", $"entrance door {Triggers(s.room.doorEntranceAnimator)}");

s.blocks[0].transform.position = new Vector3(4, 4, 0);
Input.PressKey(KeyCode.R);
EngineLoop.Run(1.1f);
Show("Reset (R), 1 s later", $"player at {s.player.transform.position}, blocks at {string.Join(" ", s.blocks.Select(b => b.transform.position))}, fade {Triggers(s.ui.fadeAnimator)}");
EngineLoop.Run(1);

foreach (var block in s.blocks) s.roomSwitch.gameObject.SendMessage("OnTriggerEnter2D", block);
Show("Two blocks onto the room switch", $"active switches {s.room.activeSwitches} of {s.room.numSwitches}");
EngineLoop.Run(0.2f);
Show("0.2 s later", $"sparks {s.roomSwitch.sparkEffect.sparksParticleSystem.particleCount}, exit door {Triggers(s.room.doorExitAnimator)}");
s.roomSwitch.gameObject.SendMessage("OnTriggerExit2D", s.blocks[0]);
Show("A block off the room switch", $"active switches {s.room.activeSwitches}");

s.levelSwitch.gameObject.SendMessage("OnTriggerEnter2D", s.blocks[1]);
EngineLoop.Run(0.2f);
Show("A block onto the level switch", $"activated {s.levelSwitch.activated}, switches in room {s.gm.activeSwitchesInRoom}, sparks {s.levelSwitch.sparkEffect.sparksParticleSystem.particleCount}");
s.levelSwitch.gameObject.SendMessage("OnTriggerExit2D", s.blocks[1]);
Show("The block off the level switch", $"activated {s.levelSwitch.activated}, switches in room {s.gm.activeSwitchesInRoom}");

s.ui.SetDialogueText(s.puzzle.puzzleDialogue, true);
EngineLoop.Run(2);
Show("Puzzle dialogue", $"'{s.ui.dialogueText.text}', finished {s.ui.textFinished}, prompt shown {s.ui.promptImage.enabled}");

s.ui.dialogueText.text = "";
s.player.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = s.enemy });
Show("Caught by the enemy", $"can move {s.gm.playerCanInteract}, fade {Triggers(s.ui.fadeAnimator)}, message shown {s.ui.messageObject.activeSelf}");
EngineLoop.Run(3.6f);
Show("3.5 s later", $"'{s.ui.dialogueText.text}' {s.ui.dialogueText.alignment} at size {s.ui.dialogueText.fontSize}, muted {s.audio.effectsSource.mute}, game-over buttons shown {s.ui.gameOverButtons.activeSelf}, player gone {s.player == null}");
