// The host's part: builds in code the objects that a scene of this game would hold, first
// destroying what an earlier scene left.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Public fields hand every built object to the example and to the tests, which derive from Scene
/// so each test gets its own.
/// </summary>
public class Scene
{
    public GameManager gm;
    public AudioManager audio;
    public UIManager ui;
    public PlayerController player;
    public PuzzleRoom room;
    public SpecialSwitch roomSwitch;
    public SwitchController levelSwitch;
    public Collider2D playerCollider, enemy;
    public Collider2D[] blocks;
    public PuzzleData puzzle;

    public Scene()
    {
        // Destroyed objects equal null at once, so the new managers' Awake finds no live instance
        // and takes its place; Frame later drops them from the list.
        foreach (var old in EngineLoop.objects) Object.Destroy(old);
        // Axes are static and keep their values, so each new scene starts with no input.
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        // One switch is asked for, so one active switch is enough to open the exit.
        puzzle = ScriptableObject.CreateInstance<PuzzleData>();
        puzzle.numSwitches = 1;
        puzzle.puzzleDialogue = "Push a block onto the switch, then the door opens.";

        // AddComponent calls Awake straight away, so each manager claims its instance here.
        gm = Make<GameManager>("GameManager");
        audio = Make<AudioManager>("AudioManager");
        audio.effectsSource = audio.gameObject.AddComponent<AudioSource>();
        // Blank placeholder clips of 0.05 s, named after their sounds.
        audio.sounds = System.Enum.GetNames<Sounds>().Select(n => AudioClip.Create(n, 2205, 1, 44100, false)).ToArray();

        ui = Make<UIManager>("UIManager");
        ui.fadeAnimator = Make<Animator>("Fade");
        ui.messageAnimator = Make<Animator>("Message");
        // The message text lives on the message animator's object, and messageObject names that
        // object.
        ui.messageText = ui.messageAnimator.gameObject.AddComponent<TextMeshProUGUI>();
        ui.messageObject = ui.messageText.gameObject;
        ui.dialogueText = Make<TextMeshProUGUI>("Dialogue");
        ui.promptImage = Make<Image>("Prompt");
        ui.gameOverButtons = new GameObject("GameOverButtons");
        ui.victoryButton = new GameObject("VictoryButton");

        // Controller, renderer, body and animator share the collider's GameObject, tagged Player,
        // so a message sent with playerCollider carries that tag.
        playerCollider = Make<BoxCollider2D>("Player");
        var body = playerCollider.gameObject;
        body.tag = "Player";
        player = body.AddComponent<PlayerController>();
        player.playerRenderer = body.AddComponent<SpriteRenderer>();
        player.playerRigidbody = body.AddComponent<Rigidbody2D>();
        player.playerAnimator = body.AddComponent<Animator>();
        player.caughtDialogue = "You were caught.";

        room = Make<PuzzleRoom>("PuzzleRoom");
        room.gameObject.AddComponent<BoxCollider2D>();
        room.doorEntranceAnimator = Make<Animator>("EntranceDoor");
        room.doorEntranceCollider = room.doorEntranceAnimator.gameObject.AddComponent<BoxCollider2D>();
        room.doorExitAnimator = Make<Animator>("ExitDoor");
        room.doorExitCollider = room.doorExitAnimator.gameObject.AddComponent<BoxCollider2D>();
        // The respawn point at (0, -2) is where the reset puts the player back.
        room.playerRespawnPosition = new GameObject("RespawnPoint").transform;
        room.playerRespawnPosition.position = new Vector3(0, -2, 0);
        // The blocks start at (1, 1) and (2, 1), the places a reset returns them to.
        blocks = new[] { Block(1), Block(2) };
        room.blocks = blocks.Select(b => b.gameObject).ToList();
        room.numSwitches = puzzle.numSwitches;

        roomSwitch = Make<SpecialSwitch>("RoomSwitch");
        roomSwitch.room = room;
        // Each switch gets its spark effect and particle system on its own object, so sparks are
        // counted per switch.
        roomSwitch.sparkEffect = Sparks(roomSwitch);
        levelSwitch = Make<SwitchController>("LevelSwitch");
        levelSwitch.sparkEffect = Sparks(levelSwitch);

        enemy = Make<BoxCollider2D>("Enemy");
        // Block is named first, in Block, so it takes layer 8 and Enemy 9; the layer list is
        // static, so later scenes reuse these numbers.
        enemy.gameObject.layer = LayerMask.NameToLayer("Enemy");
    }

    /// <summary>
    /// Each call makes a new GameObject that joins the engine loop, and the component's Awake has
    /// run when it returns.
    /// </summary>
    static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// A block is a bare collider on the Block layer at (x, 1).
    /// </summary>
    static Collider2D Block(float x)
    {
        var block = Make<BoxCollider2D>("Block");
        block.gameObject.layer = LayerMask.NameToLayer("Block");
        block.transform.position = new Vector3(x, 1, 0);
        return block;
    }

    /// <summary>
    /// The particle system goes on the same object as the effect.
    /// </summary>
    static SparkEffect Sparks(Component on)
    {
        var sparks = on.gameObject.AddComponent<SparkEffect>();
        sparks.sparksParticleSystem = on.gameObject.AddComponent<ParticleSystem>();
        return sparks;
    }
}
