// The host's part: builds in code the objects that a scene of this game would hold.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public GameManager gm;
    public AudioManager audio;
    public UIManager ui;
    public PlayerController player;
    public Collider2D playerCollider;
    public PuzzleRoom room;
    public SpecialSwitch roomSwitch;
    public SwitchController levelSwitch;
    public Collider2D enemy;
    public Collider2D[] blocks;
    public PuzzleData puzzle;

    public static Scene Build()
    {
        foreach (var old in EngineLoop.objects) Object.Destroy(old);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        var s = new Scene();
        s.puzzle = ScriptableObject.CreateInstance<PuzzleData>();
        s.puzzle.numSwitches = 1;
        s.puzzle.puzzleDialogue = "Push a block onto the switch, then the door opens.";

        s.gm = Make<GameManager>("GameManager");
        s.audio = Make<AudioManager>("AudioManager");
        s.audio.effectsSource = s.audio.gameObject.AddComponent<AudioSource>();
        // Blank placeholder clips of 0.05 s, named after their sounds.
        s.audio.sounds = System.Enum.GetNames<Sounds>().Select(n => AudioClip.Create(n, 2205, 1, 44100, false)).ToArray();

        s.ui = Make<UIManager>("UIManager");
        s.ui.fadeAnimator = Make<Animator>("Fade");
        s.ui.messageAnimator = Make<Animator>("Message");
        s.ui.messageText = s.ui.messageAnimator.gameObject.AddComponent<TextMeshProUGUI>();
        s.ui.messageObject = s.ui.messageText.gameObject;
        s.ui.dialogueText = Make<TextMeshProUGUI>("Dialogue");
        s.ui.promptImage = Make<Image>("Prompt");
        s.ui.gameOverButtons = new GameObject("GameOverButtons");
        s.ui.victoryButton = new GameObject("VictoryButton");

        s.player = Make<PlayerController>("Player");
        s.player.gameObject.tag = "Player";
        s.player.playerRenderer = s.player.gameObject.AddComponent<SpriteRenderer>();
        s.player.playerRigidbody = s.player.gameObject.AddComponent<Rigidbody2D>();
        s.player.playerAnimator = s.player.gameObject.AddComponent<Animator>();
        s.playerCollider = s.player.gameObject.AddComponent<BoxCollider2D>();
        s.player.caughtDialogue = "You were caught.";

        s.room = Make<PuzzleRoom>("PuzzleRoom");
        s.room.gameObject.AddComponent<BoxCollider2D>();
        s.room.doorEntranceAnimator = Make<Animator>("EntranceDoor");
        s.room.doorEntranceCollider = s.room.doorEntranceAnimator.gameObject.AddComponent<BoxCollider2D>();
        s.room.doorExitAnimator = Make<Animator>("ExitDoor");
        s.room.doorExitCollider = s.room.doorExitAnimator.gameObject.AddComponent<BoxCollider2D>();
        s.room.playerRespawnPosition = new GameObject("RespawnPoint").transform;
        s.room.playerRespawnPosition.position = new Vector3(0, -2, 0);
        s.blocks = new[] { Block(1), Block(2) };
        s.room.blocks = s.blocks.Select(b => b.gameObject).ToList();
        s.room.numSwitches = s.puzzle.numSwitches;

        s.roomSwitch = Make<SpecialSwitch>("RoomSwitch");
        s.roomSwitch.room = s.room;
        s.roomSwitch.sparkEffect = Sparks(s.roomSwitch);
        s.levelSwitch = Make<SwitchController>("LevelSwitch");
        s.levelSwitch.sparkEffect = Sparks(s.levelSwitch);

        s.enemy = Make<BoxCollider2D>("Enemy");
        s.enemy.gameObject.layer = LayerMask.NameToLayer("Enemy");
        return s;
    }

    static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static Collider2D Block(float x)
    {
        var block = Make<BoxCollider2D>("Block");
        block.gameObject.layer = LayerMask.NameToLayer("Block");
        block.transform.position = new Vector3(x, 1, 0);
        return block;
    }

    static SparkEffect Sparks(Component on)
    {
        var sparks = on.gameObject.AddComponent<SparkEffect>();
        sparks.sparksParticleSystem = on.gameObject.AddComponent<ParticleSystem>();
        return sparks;
    }
}
