/*
 * Turns rows of characters into a scene of plain objects whose private fields are filled by
 * reflection. Build first makes the GameManager, camera and GridManager. It then walks the cells
 * twice: the first pass puts a tile with a hidden highlight child on every cell, and the second
 * adds the hero, enemies and signs named by their letters on top of those tiles. Cells maps the
 * last row to y 0. Set writes each field by name through Field, which Program and the tests also
 * use to read fields back.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds a scene from a text layout, as the engine loads one from a scene file: one character a
/// cell, top row first, cell (0, 0) at the bottom left.
/// </summary>
public static class Layout
{
    /// <summary>
    /// The hero's layer; the signs' player mask is built from it as 1 &lt;&lt; 3, value 8, so the
    /// mask matches only this layer.
    /// </summary>
    public const int PlayerLayer = 3;
    // Keys in the order of Tile.TileType and Sign.SignType.
    public const string TileKeys = ".#oxG";
    /// <summary>
    /// A sign letter's index here is cast to Sign.SignType, so 'T' gives the first type and 'S' the
    /// third.
    /// </summary>
    public const string SignKeys = "TFS";

    /// <summary>Build index 0: the Enemy stands in the only gap of the pit wall before the Goal.</summary>
    public static readonly string[] Level =
    {
        "ooooooooooooo",
        "o.T..o...C.Go",
        "o.H..o.....#o",
        "o....E....D.o",
        "o.S.xo..#...o",
        "o.F..o......o",
        "ooooooooooooo",
    };

    public static void Build(string[] rows)
    {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("Main Camera").AddComponent<Camera>();
        GridManager gridManager = new GameObject("GridManager").AddComponent<GridManager>();

        // Tiles first, so that the cursor finds a tile's collider before the hero's.
        foreach ((char key, Vector3 pos) in Cells(rows))
        {
            Tile tile = Spawn("Tile", pos).AddComponent<Tile>();
            // Every cell gets a tile, even under a hero, enemy or sign: a letter missing from
            // TileKeys gives IndexOf -1, which Max raises to 0, so 'H' becomes the first tile
            // type, the same as '.'.
            tile._tileType = (Tile.TileType)System.Math.Max(TileKeys.IndexOf(key), 0);
            Set(tile, "_renderer", tile.gameObject.AddComponent<SpriteRenderer>());
            // The collider lets the engine's cursor check hit the tile and send it OnMouseOver and
            // OnMouseExit.
            tile.gameObject.AddComponent<Collider2D>();
            Set(tile, "_baseColor", new Color(1f, 1f, 1f, 1f));
            Set(tile, "_offsetColor", new Color(0.85f, 0.85f, 0.85f, 1f));
            // The highlight starts hidden; Program.Show prints '+' for a tile whose highlight is
            // active.
            GameObject highlight = Spawn("Highlight", pos);
            highlight.transform.parent = tile.transform;
            highlight.SetActive(false);
            Set(tile, "_highlight", highlight);
        }

        foreach ((char key, Vector3 pos) in Cells(rows))
        {
            if (key == 'H')
            {
                GameObject hero = Spawn("Player", pos);
                hero.layer = PlayerLayer;
                Player player = hero.AddComponent<Player>();
                Set(player, "_gameManager", gameManager);
                Set(player, "_gridManager", gridManager);
                Set(player, "_animator", hero.AddComponent<Animator>());
                Set(player, "_jumpSFX", hero.AddComponent<AudioSource>());
                hero.AddComponent<Collider2D>();
                // The Pivot child carries its own AudioSource, apart from the one set as the
                // hero's jump sound.
                GameObject pivot = Spawn("Pivot", pos);
                pivot.transform.parent = hero.transform;
                pivot.AddComponent<Pivot>();
                pivot.AddComponent<AudioSource>();
            }
            else if ("EDC".Contains(key))
            {
                GameObject enemy = Spawn("Enemy", pos);
                if (key == 'E') enemy.AddComponent<Enemy>();
                if (key == 'D') enemy.AddComponent<DefenselessEnemy>();
                if (key == 'C') enemy.AddComponent<CannonEnemy>();
                enemy.AddComponent<Grabbable>();
                enemy.AddComponent<Snap>();
            }
            else if (SignKeys.Contains(key))
            {
                Sign sign = Spawn("Sign", pos).AddComponent<Sign>();
                sign._signType = (Sign.SignType)SignKeys.IndexOf(key);
                Set(sign, "_signText", sign.gameObject.AddComponent<TMP_Text>());
                Set(sign, "_audioSource", sign.gameObject.AddComponent<AudioSource>());
                Set(sign, "_playerMask", new LayerMask { value = 1 << PlayerLayer });
            }
        }
    }

    /// <summary>
    /// Searches the target's runtime type for an instance field of any visibility. An unknown name
    /// gives null, and Set then throws when it calls SetValue on it.
    /// </summary>
    public static FieldInfo Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    /// <summary>Sets a serialized field, private or not, as the engine does from a scene.</summary>
    public static void Set(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }

    /// <summary>
    /// Yields one (key, position) pair per character, bottom row first and left to right: with the
    /// seven rows of Level, y 0 reads rows[6] and y 6 reads rows[0]. Each row uses its own length,
    /// so rows need not be equally long.
    /// </summary>
    private static IEnumerable<(char, Vector3)> Cells(string[] rows)
    {
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[rows.Length - 1 - y].Length; x++)
            {
                yield return (rows[rows.Length - 1 - y][x], new Vector3(x, y, 0f));
            }
        }
    }

    private static GameObject Spawn(string name, Vector3 pos)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = pos;
        return gameObject;
    }
}
