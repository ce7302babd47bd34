/*
 * Tests run against a simulated Unity scene. xUnit builds a new GameTests for each test, so each
 * one starts from a freshly built scene, steps one frame and then reads the Player singleton.
 * Tests press named input actions and advance the engine by a set number of frames. They then
 * check positions, state flags, tile contents, UI and drop odds. Walk ties these steps together:
 * it presses Move, runs frames and returns the distance the player covered.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// Unit direction vectors passed as the value of the "Move" action.
    /// </summary>
    static readonly Vector2 Right = new(1, 0), Up = new(0, 1);
    readonly Player player;
    PlayerMovement Mv => player.Movement;
    Vector3 Pos => player.transform.position;

    public GameTests()
    {
        Scene.Build();
        Engine.Run(1);
        player = Player.Instance;
    }

    static void Press(string action, object value = null) => InputAction.Press(action, value);
    /// <summary>
    /// Passes when the two vectors differ by less than 0.001 in length, which absorbs float error
    /// from frame stepping.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    /// <summary>
    /// Returns straight-line distance, not path length. Walk(Vector2.zero, n) is used to stand
    /// still for n frames.
    /// </summary>
    float Walk(Vector2 dir, int frames)
    {
        var from = Pos;
        Press("Move", dir);
        Engine.Run(frames);
        return (Pos - from).magnitude;
    }

    [Fact]
    public void TilesAreRedrawnOnGeneratedMaps()
    {
        var times = Path.Combine(Application.persistentDataPath, "times.txt");
        // Building the scene a second time must add exactly one line to times.txt.
        int saved = File.ReadAllLines(times).Length;
        Scene.Build();
        Engine.Run(1);
        Assert.Equal(saved + 1, File.ReadAllLines(times).Length);
        var tc = TileCorrector.Instance;
        var grass = tc.tilemapLayers["Grass"];
        var bottom = tc.baseTilemap.transform.parent.GetChild(1).GetComponent<Tilemap>();
        Assert.Equal(("Grass", 1, false), (grass.gameObject.name, grass.GetComponent<TilemapRenderer>().sortingOrder, tc.baseTilemap.GetComponent<TilemapRenderer>().enabled));
        // i % 20 is the column and i / 20 the row, so the 200 cells cover x 0..19 and y 0..9. Each
        // cell becomes "base/grass/bottom" tile names, and an absent tile gives an empty segment.
        var cells = Enumerable.Range(0, 200).Select(i => string.Join("/", new[] { tc.baseTilemap, grass, bottom }.Select(m => m.GetTile(new(i % 20, i / 20, 0))?.name)));
        Assert.Equal(["grass/flowers/", "grass/grass/", "sand//sand", "water//"], cells.Distinct().Order());
    }

    [Fact]
    public void GroundUnderFeetSetsSwimmingAndSpeedAndSwimmersDoNotRun()
    {
        var state = player.StateManager;
        // Position (50, 50) is expected to be water, which halves speed.
        player.transform.position = new(50, 50, 0);
        state.CheckState();
        Assert.Equal((true, 0.5f), (state.swimming, state.speedMulti));
        player.transform.position = new(2, 3.5f, 0);
        Walk(Right, 1);
        Assert.Equal((false, 1f), (state.swimming, Mv.speedMulti));
        Walk(new(0, -1), 60);
        Assert.Equal((true, 0.5f), (state.swimming, Mv.speedMulti));
        Press("Run");
        // Walking covers 1.5 in 25 frames, so 0.75 means swimming halves speed and holding Run
        // adds nothing.
        Assert.Equal(0.75f, Walk(Right, 25), 3);
    }

    [Fact]
    public void WalkRunAndAgilityScaleSpeed()
    {
        // Walking covers 1.5 in 25 frames. Run gives 1.95, which is 1.3 times that. Agility 100
        // gives 2.7, which is 1.8 times walking.
        Assert.Equal(1.5f, Walk(Right, 25), 3);
        Press("Run");
        Assert.Equal(1.95f, Walk(Right, 25), 3);
        InputAction.Release("Run");
        Inventory.SetLevel("Agility", 100);
        Assert.Equal(2.7f, Walk(Right, 25), 3);
    }

    [Fact]
    public void InputBeforeSpawnIsDropped()
    {
        Scene.Build();
        // Spawn is disabled before the first frame runs, so Move pressed afterwards must leave the
        // static Movement at zero.
        Object.FindObjectOfType<PlayerMovement>().spawnOnStart = false;
        Engine.Run(1);
        Press("Move", Right);
        Assert.Equal(Vector2.zero, PlayerMovement.Movement);
    }

    [Fact]
    public void SpawnMovesPlayerAndCameraThenShowsSprite()
    {
        Engine.Run(15);
        var sprite = player.Visuals.GetComponent<SpriteRenderer>();
        player.Visuals.ShowRenderer(false);
        Mv.Spawn(new Vector2(5, 4));
        // Spawn moves the player and the virtual camera at once, but the sprite stays hidden for 9
        // frames and is shown by frame 11.
        Near(new(5, 4, 0), Pos);
        Near(Pos, Object.FindObjectOfType<CinemachineVirtualCamera>().transform.position);
        Engine.Run(9);
        Assert.False(sprite.enabled);
        Engine.Run(2);
        Assert.True(sprite.enabled);
    }

    [Fact]
    public void RollMovesAlongInputOnceUntilCooledDown()
    {
        var start = Pos;
        foreach (var dir in new[] { Right, Up, Up, Up })
        {
            // Rolls up during the first roll and its cool-down are ignored; the last one rolls.
            Press("Move", dir);
            Press("Roll");
            Press("Move", Vector2.zero);
            // The expected end offset (1.6, 1.6) is one roll right plus one roll up, each covering
            // 1.6.
            Engine.Run(dir == Right ? 10 : 30);
        }
        Near(start + new Vector3(1.6f, 1.6f, 0), Pos);
    }

    [Fact]
    public void KnockFreezeAndGotoBlockInputWhileTheyLast()
    {
        var rb = player.GetComponent<Rigidbody2D>();
        var start = Pos;
        Press("Move", Right);
        Mv.Knock(Up, 2);
        // Right is held throughout, yet velocity reads zero and the player ends exactly 2 up at
        // frame 20. So the knock overrides input.
        Engine.Run(19);
        Assert.Equal(Vector2.zero, rb.velocity);
        Engine.Run(1);
        Near(start + new Vector3(0, 2, 0), Pos);
        Mv.Freeze(true);
        Engine.Run(1);
        Assert.Equal(Vector2.zero, rb.velocity);
        Mv.Freeze(false);
        bool done = false;
        Mv.GOTO(new Vector2(3, 3), 0.2f, () => done = true);
        // For a 0.2 GOTO, velocity stays zero through 9 frames. The callback fires by frame 11,
        // then the held Right input gives velocity (3, 0).
        Engine.Run(9);
        Assert.Equal(Vector2.zero, rb.velocity);
        Engine.Run(2);
        Assert.True(done);
        Assert.Equal(new Vector2(3, 0), rb.velocity);
    }

    [Fact]
    public void PromptShowsAboveNearestAndPortalBlocksMovementUntilClosed()
    {
        var interaction = Object.FindObjectOfType<PlayerInteraction>();
        // Interacting with nothing in range must not enter the void.
        Press("Interact");
        Assert.False(Mv.inVoid);
        Walk(Right, 60);
        Walk(Vector2.zero, 20);
        Assert.Equal(1, interaction.promptGroup.alpha, 1);
        // The prompt sits one unit above the nearest portal. The portal added at (6.1, 3.5) moves
        // it to (6.1, 4.5).
        Near(new(6.5f, 4.5f, 0), interaction.prompt.position);
        Press("Interact");
        Assert.Equal(0, Walk(Right, 10));
        Object.FindObjectOfType<VoidPortalMenu>().Close();
        // 0.6 over 10 frames matches the walking rate of 0.06 per frame (1.5 / 25).
        Assert.Equal(0.6f, Walk(Right, 10), 3);
        var near = new GameObject("Near");
        near.transform.position = new(6.1f, 3.5f, 0);
        near.AddComponent<Collider2D>();
        near.AddComponent<VoidPortal>();
        Walk(Vector2.zero, 2);
        Near(new(6.1f, 4.5f, 0), interaction.prompt.position);
        player.transform.position = new(2, 3.5f, 0);
        Engine.Run(20);
        Assert.InRange(interaction.promptGroup.alpha, 0, 0.1f);
        // Entering the void and then closing the rebuilt scene's menu must leave Roll available.
        Mv.inVoid = true;
        Scene.Build();
        Object.FindObjectOfType<VoidPortalMenu>().Close();
        Press("Roll");
        Assert.Equal((true, true), (Mv.inVoid, Mv.canRoll));
    }

    [Theory]
    [InlineData("", 90)]
    [InlineData("far", 100)]
    [InlineData("layer", 100)]
    [InlineData("frozen", 100)]
    public void SwordHitsDummyInReachOnItsLayersUnlessFrozen(string change, float health)
    {
        var dummy = Object.FindObjectOfType<Dummy>();
        if (change == "far") dummy.transform.position = new(-1, 3.5f, 0);
        if (change == "layer") dummy.gameObject.layer = 0;
        Mv.Freeze(change == "frozen");
        // Aiming is taken from mousePos, so this points the swing at the dummy.
        player.Visuals.mousePos.position = dummy.transform.position;
        Press("Attack");
        Engine.Run(25);
        Assert.Equal(health, dummy.health);
    }

    [Fact]
    public void FpsCounterTogglesAndReadsFrameRate()
    {
        var text = Object.FindObjectOfType<TextMeshProUGUI>();
        Press("ToggleDebug");
        // 1 / 0.016 is 62.5, which the counter shows as "62".
        Time.deltaTime = 0.016f;
        Engine.Run(10);
        Assert.Equal((true, "62"), (text.enabled, text.text));
        Press("ToggleDebug");
        Assert.False(text.enabled);
    }

    [Fact]
    public void VoidOffsetIsCameraPositionTimesFivePercent()
    {
        Engine.Run(2);
        Near(Camera.main.transform.position * 0.05f, Object.FindObjectOfType<PlayerMisc>().voidMat.GetVector("_VoidOffset"));
    }

    [Fact]
    public void DropTableFollowsWeights()
    {
        // "never" is given no weight, and the test expects it never to be drawn.
        var table = new DropTable<string> { items = { new() { item = "a", weight = 3 }, new() { item = "never" }, new() { item = "b", weight = 1 } } };
        table.Init();
        var draws = Enumerable.Range(0, 4000).Select(_ => table.GetItem()).ToList();
        Assert.Equal(["a", "b"], draws.Distinct().Order());
        // Weights 3 and 1 put "a" at about 3000 of 4000 draws. The 2800..3200 range allows for
        // random spread.
        Assert.InRange(draws.Count(d => d == "a"), 2800, 3200);
    }
}
