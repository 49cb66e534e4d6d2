/*
 * Drives the game without a player, through reflection. Each test's setup runs the level setup
 * routines. Tests then read and write private static fields of _SmallBasicProgram as Primitive
 * values, and deliver keys through the real window form so the game's key handlers run on the
 * window's UI thread. Press follows each key with eight frames. Player positions are checked both
 * as grid cells and as the pixels derived from them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

// The game as _Main and the window join it: gamesetup, setuplevel1, then frames of
// timerupdate, gamespritesupdate and processinput, with keys pressed through the window.
public class GameTests
{
    /// <summary>
    /// The game's state is in non-public static fields. GetField gives null for a misnamed field,
    /// and the GetValue or SetValue that follows then throws NullReferenceException.
    /// </summary>
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

    /// <summary>
    /// xUnit builds a new instance for each Fact, so this setup runs again before every test, in
    /// this order.
    /// </summary>
    public GameTests()
    {
        _SmallBasicProgram.gamesetup();
        _SmallBasicProgram.setuplevel1();
    }

    private static Primitive Field(string name)
    {
        // The cast unboxes, so it throws if the field holds a type other than Primitive.
        return (Primitive)typeof(_SmallBasicProgram).GetField(name, Hidden).GetValue(null);
    }

    private static void SetField(string name, Primitive value)
    {
        // Lets a test place the player or move the level's start time directly instead of playing
        // its way to that state.
        typeof(_SmallBasicProgram).GetField(name, Hidden).SetValue(null, value);
    }

    private static void Frames(int count)
    {
        // Nothing here waits between frames, so frames advance as fast as the three calls return.
        for (int frame = 0; frame < count; frame++)
        {
            _SmallBasicProgram.timerupdate();
            _SmallBasicProgram.gamespritesupdate();
            _SmallBasicProgram.processinput();
        }
    }

    // Presses and lets go of the keys one at a time, as a player would, on the window's own key events.
    private static void Press(params Keys[] keys)
    {
        // Reading this field runs GraphicsWindow's type initializer first if it has not run yet,
        // so the window and its UI thread exist before any key is sent.
        var form = (Form)typeof(GraphicsWindow).GetField("form", Hidden).GetValue(null);
        foreach (Keys key in keys)
        {
            foreach (string raise in new[] { "OnKeyDown", "OnKeyUp" })
            {
                // OnKeyDown and OnKeyUp are protected Control methods, and calling them raises the
                // form's KeyDown and KeyUp events just as a real keystroke would.
                MethodInfo method = typeof(Control).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance);
                // Invoke runs the call on the window's thread and blocks until it returns, so the
                // game's key handler has finished before the frames below run.
                form.Invoke((Action)(() => method.Invoke(form, new object[] { new KeyEventArgs(key) })));
            }
            // Frames run after each key rather than once after the whole list, so the game
            // advances between keys.
            Frames(8);
        }
    }

    private static void AssertPlayerAt(int column, int row)
    {
        // Both pairs are joined into one string so that a failure shows the whole position.
        Assert.Equal(column + "," + row, Field("playerxarray") + "," + Field("playeryarray"));
        // Example: the start cell (3, 10) must sit at pixel (390, 420).
        Assert.Equal((300 + 30 * column) + "," + (120 + 30 * row), Field("playerx") + "," + Field("playery"));
    }

    [Fact]
    public void Level1StartsWithThePlayerOnItsStartSquareAndTheTimerRunning()
    {
        AssertPlayerAt(3, 10);
        Assert.Equal("1", Field("jumplength").ToString());
        Assert.Equal("1", Field("playerdirection").ToString());
        Assert.Equal("True", Field("istimerrunning").ToString());
    }

    [Fact]
    public void UpAndDownSetTheJumpLengthWithinOneToThree()
    {
        // Down at length 1 and Up at length 3 change nothing, so the length is clamped at its
        // ends, not wrapped.
        Press(Keys.Down);
        Assert.Equal("1", Field("jumplength").ToString());
        Press(Keys.Up, Keys.Up);
        Assert.Equal("3", Field("jumplength").ToString());
        Press(Keys.Up);
        Assert.Equal("3", Field("jumplength").ToString());
        Press(Keys.Down);
        Assert.Equal("2", Field("jumplength").ToString());
    }

    [Fact]
    public void LeftAndRightTurnThePlayerRoundTheFourWays()
    {
        // Trace of the turns: 1 goes to 2 on Right; two Lefts go 2, 1, 4; Right from 4 wraps to 1.
        Press(Keys.Right);
        Assert.Equal("2", Field("playerdirection").ToString());
        Press(Keys.Left, Keys.Left);
        Assert.Equal("4", Field("playerdirection").ToString());
        Press(Keys.Right);
        Assert.Equal("1", Field("playerdirection").ToString());
    }

    [Fact]
    public void SpaceTeleportsTheJumpLengthInTheWayThePlayerFaces()
    {
        // Trace of the moves: direction 1 lowers the row, 2 raises the column, 4 lowers the column
        // and 3 raises the row. With length 2 the player goes (3,10), (3,8), (3,6). With length 3
        // it goes right to (6,6), left back to (3,6), then down to (3,9).
        Press(Keys.Up, Keys.Space);
        AssertPlayerAt(3, 8);
        Press(Keys.Space);
        AssertPlayerAt(3, 6);
        Press(Keys.Right, Keys.Up, Keys.Space);
        AssertPlayerAt(6, 6);
        Press(Keys.Left, Keys.Left, Keys.Space);
        AssertPlayerAt(3, 6);
        Press(Keys.Left, Keys.Space);
        AssertPlayerAt(3, 9);
    }

    [Fact]
    public void AWallOnThePathOrTheBoardsEdgeStopsTheTeleport()
    {
        Press(Keys.Right, Keys.Space);
        AssertPlayerAt(3, 10);
        Press(Keys.Right, Keys.Space);
        AssertPlayerAt(3, 10);
        // Only the pixel fields are set, yet AssertPlayerAt still expects cell (9, 7). The test
        // therefore expects the cell fields to follow the pixels during the frames that run.
        SetField("playerx", 300 + 30 * 9);
        SetField("playery", 120 + 30 * 7);
        Press(Keys.Right, Keys.Right, Keys.Space);
        AssertPlayerAt(9, 7);
    }

    [Fact]
    public void LandingOnTheGoalStopsTheTimerAndCompletesTheLevel()
    {
        Press(Keys.Up, Keys.Up, Keys.Space, Keys.Down, Keys.Down, Keys.Space, Keys.Right, Keys.Up, Keys.Up, Keys.Space,
            Keys.Right, Keys.Space, Keys.Left, Keys.Space, Keys.Down, Keys.Down, Keys.Space, Keys.Left, Keys.Up, Keys.Up,
            Keys.Space, Keys.Down, Keys.Down);
        // Before the last Space the mode is still normal, so only the landing itself completes the
        // level.
        Assert.Equal("normal", Field("mode").ToString());
        Press(Keys.Space);
        AssertPlayerAt(10, 5);
        Assert.Equal("False", Field("istimerrunning").ToString());
        Assert.Equal("LevelCompleteSequence", Field("mode").ToString());
    }

    [Fact]
    public void QEndsTheGame()
    {
        Press(Keys.Q);
        Assert.Equal("exit", Field("mode").ToString());
    }

    [Fact]
    public void TheEnemyPatrolsColumnTenBetweenRowsFiveAndTen()
    {
        // Each frame checks that enemy 1 stays at x 600, which is column 10, and turns its y into
        // a row with (y - 120) / 30.
        var rows = Enumerable.Range(0, 200).Select(frame =>
        {
            Frames(1);
            Assert.Equal("600", Primitive.GetArrayValue(Field("enemyx"), 1).ToString());
            return (decimal.Parse(Primitive.GetArrayValue(Field("enemyy"), 1).ToString()) - 120) / 30;
        }).ToList();
        Assert.Equal(5, rows.Min());
        Assert.Equal(10, rows.Max());
        // A row-5 frame that comes before the last row-10 frame shows the enemy reaching both ends
        // of its path and moving between them.
        Assert.True(rows.IndexOf(5) < rows.LastIndexOf(10));
    }

    [Fact]
    public void TheTimerShowsTheLevelsMinutesSecondsAndHundredths()
    {
        // 65432 ms is 1 minute, 5 seconds and 43 hundredths. The upper bound of 60 allows about
        // 170 ms to pass before timerupdate reads the clock.
        SetField("levelstarttime", Clock.ElapsedMilliseconds - 65432);
        _SmallBasicProgram.timerupdate();
        Assert.Equal("1:5", Field("minutes") + ":" + Field("seconds"));
        Assert.InRange(int.Parse(Field("hundredthsofsecond").ToString()), 43, 60);
    }
}
