/*
 * Plays small layouts through the same path as the console. Load registers the rows as scene 0 and
 * an empty scene 1, loads, and steps one frame; each test then drives frames with Program.Run or
 * by setting Input itself. The lookup properties search the live scene on every access, so after a
 * death, an R or a scene change they return the newly built objects. Engine and tween state are
 * static and shared, and each Load clears objects, coroutines and tweens first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job, each on a small layout of its own built as play builds its level, and played
/// through play's commands.
/// </summary>
public class GameTests
{
    private static Player Hero => Component.FindObjectOfType<Player>();
    private static Vector2 HeroCell => Hero.transform.position;
    private static Vector2 EnemyCell => Component.FindObjectOfType<Enemy>().transform.position;
    private static GameManager Manager => Component.FindObjectOfType<GameManager>();

    private static void Load(params string[] rows)
    {
        Engine.Scenes[0] = () => Layout.Build(rows);
        // Scene 1 needs a builder too: reaching the Goal loads build index 1, and Engine.Load
        // looks it up in the Scenes dictionary, whose indexer throws on a missing key.
        Engine.Scenes[1] = () => { };
        Engine.Load(0);
        Engine.Step();
    }

    [Fact]
    public void KeyHopsOneCellInAThirdOfASecondUnlessAPitOrOccupantIsThere()
    {
        Load("oooooo",
             "oDH.oo",
             "oooooo");
        // Input is set by hand for one frame, instead of through Program.Run, so the jump
        // animation can be checked before more frames pass.
        Input.keys.Add(KeyCode.D);
        Engine.Step();
        Input.keys.Clear();
        Assert.Equal("JumpRightFirst", Hero.GetComponent<Animator>().state);
        // 0.3334 s rounds to 20 frames; with the first frame, 21 have passed, enough for a
        // third-of-a-second hop from (2, 1) to (3, 1).
        Program.Run("wait 0.3334");
        Assert.Equal(new Vector2(3, 1), HeroCell);
        Assert.Equal("IdleRight", Hero.GetComponent<Animator>().state);

        // The 'o' at (4, 1) blocks this hop. After one step back to (2, 1), the 'D' at (1, 1)
        // blocks the second 'a', and the sound count of 2 expects only the two hops that moved.
        Program.Run("d");
        Assert.Equal(new Vector2(3, 1), HeroCell);
        Program.Run("a");
        Program.Run("a");
        Assert.Equal(new Vector2(2, 1), HeroCell);
        Assert.Equal("IdleLeft", Hero.GetComponent<Animator>().state);
        Assert.Equal(2, Hero.GetComponent<AudioSource>().plays);
    }

    [Fact]
    public void SpaceFreezesKeysAndAnimationAndTypesTheTimeFrozenSign()
    {
        Load("oooooo",
             "oH..Fo",
             "oooooo");
        Program.Run("space");
        // Pressed while frozen, 'd' leaves the hero at (1, 1).
        Program.Run("d");
        Assert.Equal(GameManager.GameState.Frozen, Manager._gameState);
        Assert.Equal(0f, Hero.GetComponent<Animator>().speed);
        Assert.Equal(new Vector2(1, 1), HeroCell);
        // The F sign's TMP_Text is the only one in this layout.
        Assert.StartsWith("When", Component.FindObjectOfType<TMP_Text>().text);

        Program.Run("space");
        Program.Run("d");
        Assert.Equal(1f, Hero.GetComponent<Animator>().speed);
        Assert.Equal(new Vector2(2, 1), HeroCell);
    }

    [Fact]
    public void FrozenDragDropsOnFreePurpleOrRedTilesAndRedPins()
    {
        // Rows map bottom-up: the enemy stands at (2, 2), '#' at (3, 2), 'x' at (4, 2) and the
        // hero at (5, 1).
        Load("ooooooo",
             "o.E#x.o",
             "o....Ho",
             "ooooooo");
        // Time still runs, so this drag leaves the enemy in place.
        Program.Run("drag 2 2 1 2");
        Assert.Equal(new Vector2(2, 2), EnemyCell);

        Program.Run("space");
        // Drops on '#' and on the hero's cell fail and return the enemy to (2, 2); the '.' at (1,
        // 1) takes it.
        Program.Run("drag 2 2 3 2");
        Assert.Equal(new Vector2(2, 2), EnemyCell);
        Program.Run("drag 2 2 5 1");
        Assert.Equal(new Vector2(2, 2), EnemyCell);
        Program.Run("drag 2 2 1 1");
        Assert.Equal(new Vector2(1, 1), EnemyCell);
        // Dropped on the 'x' at (4, 2), the enemy stays there, and the next drag from that cell no
        // longer moves it.
        Program.Run("drag 1 1 4 2");
        Program.Run("drag 4 2 5 2");
        Assert.Equal(new Vector2(4, 2), EnemyCell);
    }

    [Fact]
    public void EnemyNextToTheHeroKillsItAndTheLevelReloads()
    {
        // The hero hops from (1, 1) to (2, 1), one cell from the enemy at (3, 1), so the kill
        // comes within this command.
        Load("oooooo",
             "oH.E.o",
             "oooooo");
        Program.Run("d");
        Assert.Equal("Death", Hero.GetComponent<Animator>().state);
        Assert.Equal(1, Hero.GetComponentInChildren<Pivot>().GetComponent<AudioSource>().plays);
        // Once dead, the hero ignores keys and stays at (2, 1).
        Program.Run("a");
        Assert.Equal(new Vector2(2, 1), HeroCell);

        // Sixty more frames reach the reload; the rebuilt hero is back at (1, 1), and its Animator
        // has played nothing.
        Program.Run("wait 1");
        Assert.Equal(new Vector2(1, 1), HeroCell);
        Assert.Equal("", Hero.GetComponent<Animator>().state);
    }

    [Fact]
    public void EnemySparesTheHeroDiagonallyAndWhileTimeIsFrozen()
    {
        // The enemy at (2, 2) is diagonal to the hero at (1, 1), about 1.41 away, so half a second
        // passes without a kill.
        Load("oooo",
             "o.Eo",
             "oH.o",
             "oooo");
        Program.Run("wait 0.5");
        Program.Run("space");
        // Dragged to (2, 1), the enemy is one cell away, but frozen time spares the hero until
        // space unfreezes it.
        Program.Run("drag 2 2 2 1");
        Assert.Equal("", Hero.GetComponent<Animator>().state);
        Program.Run("space");
        Assert.Equal("Death", Hero.GetComponent<Animator>().state);
    }

    [Fact]
    public void RRestartsTheLevel()
    {
        Load("ooooo",
             "oH..o",
             "ooooo");
        Program.Run("d");
        // The restart loads a fresh scene 0, undoing the hop.
        Program.Run("r");
        Assert.Equal(new Vector2(1, 1), HeroCell);
    }

    [Fact]
    public void HeroOnTheGoalLoadsTheNextScene()
    {
        Load("oooo",
             "oHGo",
             "oooo");
        Program.Run("d");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TutorialSignTypesWithinThreeCellsAndStickySignWithinOne()
    {
        // Signs are created row by row from the bottom and left to right, so signs[0] is the T at
        // (4, 2) and signs[1] the S at (7, 2).
        Load("ooooooooo",
             "o...T..So",
             "oH......o",
             "ooooooooo");
        Sign[] signs = Component.FindObjectsOfType<Sign>();
        // The hero waits at (1, 1), three columns and a row from T. Four hops then take it to (5,
        // 1), diagonal to T and two columns short of S.
        Program.Run("wait 13");
        for (int i = 0; i < 4; i++)
        {
            Program.Run("d");
        }
        Assert.StartsWith(Text(signs[0]), Shown(signs[0]));
        Assert.Equal("", Shown(signs[1]));

        // One more hop reaches (6, 1), diagonal to S.
        Program.Run("d");
        Program.Run("wait 7");
        Assert.StartsWith(Text(signs[1]), Shown(signs[1]));
    }

    [Fact]
    public void SnapEasesOntoTheNearestCellInAFifthOfASecond()
    {
        // With no rows, only the managers and camera exist, so the hand-made box is the only
        // object that moves.
        Load();
        GameObject box = new GameObject("Box");
        box.transform.position = new Vector3(2.6f, -0.4f, 0f);
        box.AddComponent<Snap>();
        Program.Run("wait 0.2");
        // Twelve frames end the snap, and the tween ends exactly on its end value, so exact
        // equality holds for (3, 0), the cell nearest (2.6, -0.4).
        Assert.Equal(new Vector2(3, 0), (Vector2)box.transform.position);
    }

    [Fact]
    public void TileHighlightFollowsTheCursorAndColoursAlternate()
    {
        Load("oooo",
             "o..o",
             "oH.o",
             "oooo");
        // The cursor at (1, 2) lights the left inner tile of the upper row, so that printed row
        // reads 'o+.o'.
        Program.Run("mouse 1 2");
        Assert.Contains("o+.o", Program.Show());
        Program.Run("mouse 2 2");
        Assert.Contains("o.+o", Program.Show());

        GridManager grid = Component.FindObjectOfType<GridManager>();
        Color Tint(float x, float y) => grid.GetTileAtPosition(new Vector2(x, y)).GetComponent<SpriteRenderer>().color;
        // GridManager marks cells whose x + y is odd: (2, 1) sums to 3 and differs from (1, 1) and
        // (2, 2), which sum to 2 and 4.
        Assert.NotEqual(Tint(1, 1), Tint(2, 1));
        Assert.Equal(Tint(1, 1), Tint(2, 2));
    }

    /// <summary>
    /// Reads the sign's private _text field, the string its shown text is expected to start with
    /// once typed.
    /// </summary>
    private static string Text(Sign sign) => (string)Layout.Field(sign, "_text").GetValue(sign);

    private static string Shown(Sign sign) => sign.GetComponent<TMP_Text>().text;
}
