// The start: builds the scene as the editor would, then plays the player loop from input commands.
using System;
using System.Globalization;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using Object = UnityEngine.Object;

public static class Scene
{
    public static void Build()
    {
        // Marks every object of an earlier build destroyed and empties resources, tweens and
        // coroutines, so Build can run again.
        Engine.Clear();
        // Static state starts afresh, as it does when the game starts.
        PlayerMovement.Movement = Vector2.zero;
        Inventory.SetLevel("Agility", 0);

        Tile grass = new() { name = "grass" }, flowers = new() { name = "flowers" }, sand = new() { name = "sand" }, water = new() { name = "water" };
        var waterTile = new InteractionTile { tiles = { water }, liquid = true, speedMulti = 0.5f };
        Resources.Add("InteractionTiles/Water", waterTile);
        Resources.Add("InteractionTiles/Ground", new InteractionTile { tiles = { grass, flowers, sand } });
        var prefab = New("Tilemap");
        prefab.AddComponent<TilemapRenderer>();
        Resources.Add("Tilemap", prefab.AddComponent<Tilemap>());

        var corrector = New("TileCorrector").AddComponent<TileCorrector>();
        corrector.waterTile = water;
        corrector.recordTime = true;
        // Weights 3 and 1 give grass a 0.75 chance and flowers 0.25 once Init has summed them.
        var table = new DropTable<Tile> { items = { new() { item = grass, weight = 3 }, new() { item = flowers, weight = 1 } } };
        corrector.tileLayers = new() { new() { name = "Grass", layer = 1, biome = new() { new() { table = table } } } };
        // Base's parent is Grid, which sits under the corrector's object; Main lists Grid's
        // children through this chain.
        var baseMap = New("Base", New("Grid", corrector.gameObject).AddComponent<Grid>().gameObject);
        baseMap.AddComponent<TilemapRenderer>();
        // Cells are filled by index below: i = 45 gives x = 45 % 20 = 5 and y = 45 / 20 = 2, and
        // 45 lies in 40 to 59, so cell (5, 2) is sand.
        var tilemap = baseMap.AddComponent<Tilemap>();
        // 20 x 10 cells: two rows of water at the bottom, a row of sand, grass above.
        for (int i = 0; i < 200; i++)
            tilemap.SetTile(new(i % 20, i / 20, 0), i < 40 ? water : i < 60 ? sand : grass);

        var camera = New("Main Camera");
        camera.AddComponent<Camera>();
        // The material holds no vectors yet, so Status shows _VoidOffset as (0, 0) until one is
        // set.
        camera.AddComponent<PlayerMisc>().voidMat = new Material();

        var player = New("Player", null, 2, 3.5f);
        player.AddComponent<Player>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Collider2D>().radius = 0.3f;
        var state = player.AddComponent<PlayerStateManager>();
        state.tilemap = tilemap;
        state.waterTile = waterTile;
        var movement = player.AddComponent<PlayerMovement>();
        movement.spawnOnStart = movement.spawnWithAnim = true;
        // A child at local (1, 0), so the marker starts at world (3, 3.5); aim moves it in world
        // space.
        var mouse = New("MousePos", player, 1).transform;
        var visuals = New("Visuals", player);
        visuals.AddComponent<Animator>();
        visuals.AddComponent<SpriteRenderer>();
        visuals.AddComponent<PlayerVisuals>().mousePos = mouse;
        var hand = New("Hand", player);
        hand.AddComponent<PlayerHand>().mousePos = mouse;
        var sword = New("Sword", hand);
        // At the default 0.02 s per frame, the Hit clip sends HITPOINT to the sword's components
        // in the frame that passes 0.15 s and STILLANIMSTART in the one that passes 0.25 s, and it
        // ends after 0.4 s.
        sword.AddComponent<Animator>().clips["Hit"] = new() { length = 0.4f, events = new[] { (0.15f, "HITPOINT"), (0.25f, "STILLANIMSTART") } };
        var script = sword.AddComponent<SwordScript>();
        script.damage = new() { damage = 10 };
        // Bit 6 is the layer the dummy is put on below.
        script.ignore = 1 << 6;
        script.playerT = player.transform;
        script.spd = 1;
        var interaction = New("Interaction", player);
        var trigger = interaction.AddComponent<Collider2D>();
        trigger.isTrigger = true;
        // Radius 1 plus the dummy's default 0.5 makes 1.5, exactly the dummy's distance, so the
        // two already touch; the portal, 4.5 away, needs the player to come within 1.5.
        trigger.radius = 1;
        var prompt = New("Prompt").AddComponent<CanvasGroup>();
        prompt.alpha = 0;
        var playerInteraction = interaction.AddComponent<PlayerInteraction>();
        playerInteraction.prompt = prompt.transform;
        playerInteraction.promptGroup = prompt;

        New("Virtual Camera").AddComponent<CinemachineVirtualCamera>().Follow = player.transform;
        var portal = New("VoidPortal", null, 6.5f, 3.5f);
        portal.AddComponent<Collider2D>();
        var menu = New("VoidPortalMenu").AddComponent<VoidPortalMenu>();
        // Disabled, the menu gets no engine messages until Open enables it.
        menu.enabled = false;
        portal.AddComponent<VoidPortal>().menu = menu;
        var dummy = New("Dummy", null, 0.5f, 3.5f);
        dummy.layer = 6;
        dummy.AddComponent<Collider2D>();
        dummy.AddComponent<Dummy>();
        var fps = New("FPS");
        // Starts hidden, so Status prints fps=hidden.
        fps.AddComponent<TextMeshProUGUI>().enabled = false;
        fps.AddComponent<FPSText>();
    }

    static GameObject New(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Position is set after parenting, so x and y are local to the parent; a null parent
        // leaves the object at the root.
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new(x, y, 0);
        return go;
    }
}

public static class Program
{
    public static void Main()
    {
        // Keeps '.' as the decimal mark for float.Parse of commands and for the status output.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build();
        // One frame gives each enabled script Awake and Start before the tilemaps are listed.
        Engine.Run(1);
        var grid = TileCorrector.Instance.baseTilemap.transform.parent;
        // Child 0 is Base; each later child of Grid prints as its name and a count per tile name,
        // with empty cells skipped.
        for (int i = 1; i < grid.childCount; i++)
        {
            var map = grid.GetChild(i).GetComponent<Tilemap>();
            var tiles = Enumerable.Range(0, 200).Select(c => map.GetTile(new(c % 20, c / 20, 0))?.name).OfType<string>();
            Console.WriteLine($"{map.gameObject.name}: {string.Join(", ", tiles.GroupBy(t => t).Select(g => $"{g.Key} {g.Count()}"))}");
        }

        // Reads until end of input; a blank line, a missing argument or a bad number prints '? '
        // and the line.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            bool known;
            try
            {
                known = Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException or OverflowException)
            {
                known = false;
            }
            if (!known) Console.WriteLine("? " + line);
        }
    }

    static bool Command(string[] w)
    {
        // 'Move 1 0' presses Move with the value (1, 0).
        Vector2 V() => new(float.Parse(w[1]), float.Parse(w[2]));
        switch (w[0])
        {
            case "wait":
                // Runs N frames, then prints one status line; zero or a negative N runs none.
                Engine.Run(int.Parse(w[1]));
                Console.WriteLine(Status());
                break;
            case "Move":
                InputAction.Press("Move", V());
                break;
            case "aim":
                Player.Instance.Visuals.mousePos.position = V();
                break;
            case "frame":
                Time.deltaTime = float.Parse(w[1]);
                break;
            case "agility":
                Inventory.SetLevel("Agility", int.Parse(w[1]));
                break;
            case "close":
                Object.FindObjectOfType<VoidPortalMenu>().Close();
                break;
            default:
                // A bare word presses the action of that name and '-Name' releases it; the result
                // is whether an enabled action took it, so an unknown name or an extra word prints
                // '?'.
                return w.Length == 1 && (w[0][0] == '-' ? InputAction.Release(w[0][1..]) : InputAction.Press(w[0]));
        }
        return true;
    }

    static string Status()
    {
        var movement = Player.Instance.Movement;
        var interaction = Object.FindObjectOfType<PlayerInteraction>();
        var fps = Object.FindObjectOfType<TextMeshProUGUI>();
        string V(Vector3 v) => $"({v.x:0.###}, {v.y:0.###})";
        return $"t={Time.time:0.00} pos={V(movement.transform.position)} swimming={Player.Instance.StateManager.swimming}"
            + $" speed={movement.speedMulti} agility={movement.agilityValue:0.###} inVoid={movement.inVoid}"
            + $" prompt={interaction.promptGroup.alpha:0.##} at {V(interaction.prompt.position)}"
            + $" dummy={Object.FindObjectOfType<Dummy>().health}"
            + $" void={V(Object.FindObjectOfType<PlayerMisc>().voidMat.GetVector("_VoidOffset"))}"
            + $" fps={(fps.enabled ? fps.text : "hidden")}";
    }
}
