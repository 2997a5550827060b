/*
 * Runs the game as a text console. Main registers the level as build index 0 and an empty scene as
 * 1, loads the level, steps one frame so every Start runs, and then reads commands until input
 * ends. Run turns each command into held keys, mouse state and a count of 1/60 s frames. Show
 * rebuilds a character map from the live components after each command. The tests call Run and
 * Show directly as well.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The console host: loads the level, turns typed commands into input and frames, and prints the
/// grid after each command.
/// </summary>
public static class Program
{
    private const string Usage = "commands: w a s d space r | drag X1 Y1 X2 Y2 | mouse X Y | wait N";
    /// <summary>
    /// Thirty frames is half a second, longer than the 20-frame hop the tests expect, so a move or
    /// drop has played out before the map prints.
    /// </summary>
    private const int HalfSecond = 30;

    public static void Main()
    {
        Engine.Scenes[0] = () => Layout.Build(Layout.Level);
        // The empty scene after the level ends the game.
        Engine.Scenes[1] = () => { };
        Engine.Load(0);
        // One frame runs Awake and Start, so GridManager has indexed and coloured the tiles before
        // the first map.
        Engine.Step();
        Console.WriteLine(Usage);
        Console.WriteLine(Show());
        // ReadLine returns null at end of input, which ends the loop.
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            Run(line);
            Console.WriteLine(Show());
        }
    }

    /// <summary>Plays one typed command: its input, then the frames it lasts.</summary>
    public static void Run(string command)
    {
        // An empty line leaves no words, so words[0] throws IndexOutOfRangeException and the usage
        // is printed.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Every word after the first is parsed as a number before the branch is known, so
            // 'drag 2 x 1 2' fails here with a FormatException.
            float[] n = words.Skip(1).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
            // Enum.TryParse also accepts numeric strings such as '4', which it would map to a
            // KeyCode by value, so only all-letter words count; ignoring case lets 'space' match
            // Space.
            if (words.Length == 1 && words[0].All(char.IsLetter) && Enum.TryParse(words[0], true, out KeyCode key))
            {
                // Held for exactly one frame, the key reads as pressed once through GetKeyDown. It
                // is released before the wait, so the next command sees a fresh press.
                Input.keys.Add(key);
                Frames(1);
                Input.keys.Remove(key);
                Frames(HalfSecond);
            }
            else if (words[0] == "drag")
            {
                // The press frame at the first position lets GetMouseButtonDown fire with the
                // cursor on the object. The second frame moves it while held, and the release
                // frame lets the drop happen.
                Input.mousePosition = new Vector3(n[0], n[1], 0f);
                Input.mouseButton = true;
                Frames(1);
                Input.mousePosition = new Vector3(n[2], n[3], 0f);
                Frames(1);
                Input.mouseButton = false;
                Frames(1 + HalfSecond);
            }
            else if (words[0] == "mouse")
            {
                Input.mousePosition = new Vector3(n[0], n[1], 0f);
                Frames(1);
            }
            else if (words[0] == "wait")
            {
                // Seconds become frames: 'wait 0.3334' gives 20.004, rounded to 20 frames; a
                // negative value steps nothing.
                Frames((int)Math.Round(n[0] * 60));
            }
            else
            {
                Console.WriteLine(Usage);
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine(Usage);
        }
    }

    /// <summary>The map in the layout's legend, then the scene's state.</summary>
    public static string Show()
    {
        // Tiles are written first and later layers overwrite them, so a cell shows its hero over
        // an enemy over a sign over its tile; a lit highlight replaces the tile key with '+'.
        Dictionary<(int x, int y), char> cells = new Dictionary<(int, int), char>();
        foreach (Tile tile in Component.FindObjectsOfType<Tile>())
        {
            bool lit = ((GameObject)Layout.Field(tile, "_highlight").GetValue(tile)).activeSelf;
            cells[Cell(tile)] = lit ? '+' : Layout.TileKeys[(int)tile._tileType];
        }
        Sign[] signs = Component.FindObjectsOfType<Sign>();
        foreach (Sign sign in signs)
        {
            cells[Cell(sign)] = Layout.SignKeys[(int)sign._signType];
        }
        Array.ForEach(Component.FindObjectsOfType<Enemy>(), e => cells[Cell(e)] = 'E');
        Array.ForEach(Component.FindObjectsOfType<DefenselessEnemy>(), e => cells[Cell(e)] = 'D');
        Array.ForEach(Component.FindObjectsOfType<CannonEnemy>(), e => cells[Cell(e)] = 'C');
        Player player = Component.FindObjectOfType<Player>();
        if (player != null)
        {
            cells[Cell(player)] = 'H';
        }

        // Width and height come from the largest coordinates plus one, or 0 when nothing is live,
        // as in the empty scene 1; cells with negative coordinates are not printed.
        int width = cells.Keys.Select(c => c.x + 1).DefaultIfEmpty(0).Max();
        int height = cells.Keys.Select(c => c.y + 1).DefaultIfEmpty(0).Max();
        string map = "";
        // Rows print from the top down, so the map reads like the layout rows.
        for (int y = height - 1; y >= 0; y--)
        {
            // Cells with nothing live print as spaces.
            map += new string(Enumerable.Range(0, width).Select(x => cells.GetValueOrDefault((x, y), ' ')).ToArray()) + "\n";
        }

        string status = "scene " + SceneManager.GetActiveScene().buildIndex;
        GameManager gameManager = Component.FindObjectOfType<GameManager>();
        // Once the empty scene is loaded there is no hero or GameManager, so the status is just
        // the scene index.
        if (gameManager != null && player != null)
        {
            status += $", {gameManager._gameState}, hero {Cell(player)} {player.GetComponent<Animator>().state}";
        }
        foreach (Sign sign in signs)
        {
            // Newlines in sign text become '|' so each sign stays on the status line.
            status += $", {Layout.SignKeys[(int)sign._signType]} \"{sign.GetComponent<TMP_Text>().text.Replace('\n', '|')}\"";
        }
        return map + status;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// Rounds the position to the nearest cell. Math.Round sends halves to the even number, so
    /// mid-hop x 2.5 shows at 2 and 3.5 at 4.
    /// </summary>
    private static (int, int) Cell(Component component)
    {
        return ((int)Math.Round(component.transform.position.x), (int)Math.Round(component.transform.position.y));
    }
}
