/*
 * Runs a grid-based jumping game in the Small Basic graphics window. It draws a fixed 10 by 10
 * level and bounces one red enemy up and down, while the player turns with Left/Right, sets a jump
 * length of 1 to 3 with Up/Down and jumps with Space. _Main calls gamesetup once, then loops at
 * about 50 frames per second, branching on the shared mode string and padding each frame in
 * delayandtimers. Key events only record flags; processinput turns them into six-frame actions,
 * one at a time, with a one-slot queue for the next press. All state lives in static Primitive
 * fields shared by every method, so call order matters: gamesetup must run before setuplevel1,
 * which reads boxsize and levelarray.
 */
using System.IO;

using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;

internal sealed class _SmallBasicProgram
{
    /// <summary>
    /// Drives the main loop: "HardSetToLevel1" builds the level, "normal" runs play,
    /// "LevelCompleteSequence" shows the end text and "exit" ends the loop; onmousedown also tests
    /// it for "LevelBuilder".
    /// </summary>
    private static Primitive mode;
    private static Primitive start;
    private static Primitive leveltimer;
    private static Primitive levelstarttime;
    private static Primitive hundredthsofsecond;
    private static Primitive seconds;
    private static Primitive minutes;
    private static Primitive istimerrunning;
    private static Primitive iter;
    private static Primitive numenemies;
    private static Primitive isenemyalive;
    /// <summary>
    /// Slot 1 cycles from 1 to enemyframesperposition, and the enemy moves only on frames where it
    /// equals that limit.
    /// </summary>
    private static Primitive enemyframecounter;
    private static Primitive enemyframesperposition;
    private static Primitive enemyy;
    private static Primitive leveltop;
    private static Primitive boxsize;
    private static Primitive enemydirection;
    private static Primitive enemydistancepermove;
    private static Primitive enemy;
    private static Primitive enemyx;
    private static Primitive levelleft;
    private static Primitive levelwidthinsquares;
    private static Primitive levelheightinsquares;
    private static Primitive enemystartdirection;
    private static Primitive playerxarray;
    private static Primitive playeryarray;
    private static Primitive playerx;
    private static Primitive playery;
    private static Primitive counthundredthsofsecond;
    private static Primitive player;
    /// <summary>
    /// 1 up, 2 right, 3 down, 4 left, as checkifvalidmove uses it; the sprite angle is (direction -
    /// 1) * 90 degrees, so direction 1 matches an unrotated image.
    /// </summary>
    private static Primitive playerdirection;
    private static Primitive jumplength;
    private static Primitive minjumplength;
    private static Primitive maxjumplength;
    private static Primitive y;
    private static Primitive x;
    private static Primitive currentobject;
    /// <summary>
    /// Level grid indexed [row][column], both 1..10; each cell holds an object type 0..6, where
    /// type 2 stops a jump and type 5 ends the level when the player stands on it.
    /// </summary>
    private static Primitive levelarray;
    /// <summary>
    /// Action being played out (2 right, 4 left, 5 space, 6 Q), or 0 when idle; keyflagnext holds
    /// at most one queued press, and a newer press overwrites it.
    /// </summary>
    private static Primitive keyflagcurrent;
    private static Primitive keyflagnext;
    /// <summary>
    /// Frame of the current action, 1 to 6; a value above 6 triggers the switch to the queued
    /// press.
    /// </summary>
    private static Primitive playermoveframecounter;
    private static Primitive levelendflag;
    /// <summary>
    /// 1 after an Up press, 3 after Down, 0 once processupdownkeys has applied it.
    /// </summary>
    private static Primitive updownflag;
    /// <summary>
    /// Latest press recorded by onkeydown; placemostrecentkeypressincurrornextpointer consumes and
    /// clears it once per frame.
    /// </summary>
    private static Primitive keyflag;
    private static Primitive ismovehappening;
    /// <summary>
    /// Latch so a turn changes playerdirection only once per action, although the handler runs on
    /// six frames.
    /// </summary>
    private static Primitive directionchanged;
    private static Primitive playercanbehit;
    private static Primitive targetxarray;
    private static Primitive targetyarray;
    private static Primitive validmove;
    private static Primitive targettype;
    private static Primitive spaceonpath;
    private static Primitive spaceonpathxarray;
    private static Primitive spaceonpathtype;
    private static Primitive gw;
    private static Primitive gh;
    private static Primitive gt;
    private static Primitive gl;
    private static Primitive inputignored;
    private static Primitive mouseleftflag;
    private static Primitive mouserightflag;
    private static Primitive keydownheld;
    private static Primitive keyleftheld;
    private static Primitive keyrightheld;
    private static Primitive keyupheld;
    private static Primitive keyq;
    private static Primitive keyspaceheld;
    private static Primitive mouseleft;
    private static Primitive mouseright;
    private static Primitive framerate;
    private static Primitive frametime;
    private static Primitive numavailobjects;
    private static Primitive @object;
    private static Primitive cursor;
    private static Primitive playerimage;
    private static Primitive delay;

    internal static void _Main()
    {
        // BeginProgram is paired with EndProgram at the end; gamesetup hooks the input events and
        // creates all shapes before the first frame.
        SmallBasicApplication.BeginProgram();
        gamesetup();
        // Overrides the "normal" mode that gamesetup leaves, so the first loop pass builds level 1
        // and then switches to normal play.
        mode = "HardSetToLevel1";
        while (true)
        {
            // The exit test sits at the top, so a frame in which Q is handled still finishes,
            // including its delay, before the loop stops.
            if ((Primitive.ConvertToBoolean(mode != "exit"))==false)
            {
                break;
            };
            // Frame start time; delayandtimers subtracts it to pad the frame to frametime.
            start = Clock.ElapsedMilliseconds;
            // The clock and enemy are updated before input, so a key pressed during the previous
            // frame's delay takes effect in this frame.
            if (((Primitive.ConvertToBoolean(mode == "normal"))==true))
            {
                timerupdate();
                gamespritesupdate();
                processinput();
            }
            else
            {
                // Once moveframe6 selects this mode, timerupdate and processinput no longer run,
                // so the clock freezes and key presses are not processed; the banner is redrawn
                // every frame.
                if (((Primitive.ConvertToBoolean(mode == "LevelCompleteSequence"))==true))
                {
                    levelcompletesequence();
                }
                else
                {
                    if (((Primitive.ConvertToBoolean(mode == "HardSetToLevel1"))==true))
                    {
                        setuplevel1();
                        mode = "normal";
                    }
                    ;
                }
            }
            ;
            // Runs in every mode, so frame pacing holds even when nothing else is updated.
            delayandtimers();
        }
        Program.End();
        TextWindow.PauseIfVisible();
        SmallBasicApplication.EndProgram();
    }

    internal static void levelcompletesequence()
    {
        // Paints over a 150 by 15 strip with the background colour before drawing, so repeated
        // calls do not stack text; the strip sits just below the clock strip at y 100.
        GraphicsWindow.BrushColor = GraphicsWindow.BackgroundColor;
        GraphicsWindow.FillRectangle(100, 115, 150, 15);
        GraphicsWindow.BrushColor = "Black";
        GraphicsWindow.DrawText(110, 115, "Level complete");
    }

    internal static void timerupdate()
    {
        // Milliseconds since setuplevel1 stored levelstarttime.
        leveltimer = Clock.ElapsedMilliseconds - levelstarttime;
        // 360000 ms is six minutes; reaching it ends the whole program through timeout.
        if (((Primitive.ConvertToBoolean(leveltimer >= 360000))==true))
        {
            timeout();
        };
        // Splits elapsed time into display parts. Example: 125437 ms gives Round(12543.7) = 12544,
        // remainder 44 hundredths; Floor(125.437) = 125, remainder 5 seconds; Floor(2.09) = 2
        // minutes.
        hundredthsofsecond = Math.Remainder(Math.Round(leveltimer / 10), 100);
        seconds = Math.Remainder(Math.Floor(leveltimer / 1000), 60);
        minutes = Math.Floor(leveltimer / 60000);
        updatetimeronscreen();
    }

    internal static void updatetimeronscreen()
    {
        // Draws only while the level is running; processinput sets this to "False" when the player
        // reaches a type-5 cell, which leaves the last drawn time on screen.
        if (((Primitive.ConvertToBoolean(istimerrunning == "True"))==true))
        {
            // The background fill erases the previous values, since DrawText only adds pixels and
            // a changing number would otherwise overprint.
            GraphicsWindow.BrushColor = GraphicsWindow.BackgroundColor;
            GraphicsWindow.FillRectangle(100, 100, 150, 15);
            GraphicsWindow.BrushColor = "Black";
            // Fields are drawn at fixed x positions without zero padding, so 2 minutes 5 seconds
            // 44 hundredths shows as 2 : 5 : 44.
            GraphicsWindow.DrawText(110, 100, minutes);
            GraphicsWindow.DrawText(130, 100, ":");
            GraphicsWindow.DrawText(140, 100, seconds);
            GraphicsWindow.DrawText(160, 100, ":");
            GraphicsWindow.DrawText(170, 100, hundredthsofsecond);
        }
    }

    internal static void timeout()
    {
        // Ends the program outright instead of returning to the loop, so no end-of-level sequence
        // runs on timeout.
        Program.End();
    }

    internal static void gamespritesupdate()
    {
        // Walks enemies 1..numenemies; each pass reads and writes slot 1 of the enemy arrays, and
        // setuplevel1 sets numenemies to 1.
        iter = 1;
        while (true)
        {
            if ((Primitive.ConvertToBoolean(iter <= numenemies))==false)
            {
                break;
            };
            if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(isenemyalive, iter) == "true"))==true)
            {
                // Steps only when the shared counter equals the frames-per-position limit; with
                // the limit 3 the counter runs 1, 2, 3, 1, ..., so the enemy moves on every third
                // frame.
                if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemyframecounter, 1) == Primitive.GetArrayValue(enemyframesperposition, 1)))==true)
                {
                    // Bounces between two heights: at or above leveltop + 5 boxes (120 + 150 = 270
                    // px) the direction becomes 3 (down the screen), and at or below leveltop + 10
                    // boxes (420 px) it becomes 1 (up). The direction is decided before the step,
                    // so y stays within 270 to 420.
                    if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemyy, 1) <= (leveltop + (boxsize * 5))))==true)
                    {
                        enemydirection = Primitive.SetArrayValue(3, enemydirection, 1);
                    }
                    else
                    {
                        if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemyy, 1) >= (leveltop + (boxsize * 10))))==true)
                        {
                            enemydirection = Primitive.SetArrayValue(1, enemydirection, 1);
                        }
                        ;
                    }
                    ;
                    // Direction 1 subtracts enemydistancepermove (5 px) and direction 3 adds it; a
                    // 150 px leg takes 30 steps, or 90 frames at three frames per step.
                    if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemydirection, 1) == 1))==true)
                    {
                        enemyy = Primitive.SetArrayValue((Primitive.GetArrayValue(enemyy, 1) - Primitive.GetArrayValue(enemydistancepermove, 1)), enemyy, 1);
                    }
                    else
                    {
                        if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemydirection, 1) == 3))==true)
                        {
                            enemyy = Primitive.SetArrayValue((Primitive.GetArrayValue(enemyy, 1) + Primitive.GetArrayValue(enemydistancepermove, 1)), enemyy, 1);
                        }
                        ;
                    }
                    ;
                    // Moves the red ellipse to the new pixel position; enemyx never changes, so
                    // the motion is purely vertical.
                    Shapes.Move(Primitive.GetArrayValue(enemy, 1), Primitive.GetArrayValue(enemyx, 1), Primitive.GetArrayValue(enemyy, 1));
                }
                ;
            }
            ;
            iter += 1;
        }
        // Advances the counter once per frame, after the loop, and wraps 4 back to 1.
        enemyframecounter = Primitive.SetArrayValue((Primitive.GetArrayValue(enemyframecounter, 1) + 1), enemyframecounter, 1);
        if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(enemyframecounter, 1) > Primitive.GetArrayValue(enemyframesperposition, 1)))==true)
        {
            enemyframecounter = Primitive.SetArrayValue(1, enemyframecounter, 1);
        };
    }

    internal static void setuplevel1()
    {
        // Level origin in pixels; interior cells start one box in from here because column 0 and
        // row 0 hold the border.
        leveltop = 120;
        levelleft = 300;
        levelwidthinsquares = 10;
        levelheightinsquares = 10;
        // Enemy settings go into slot 1 of each array: it starts moving up and steps 5 px every 3
        // frames.
        numenemies = 1;
        enemystartdirection = Primitive.SetArrayValue(1, enemystartdirection, 1);
        enemydirection = Primitive.SetArrayValue(Primitive.GetArrayValue(enemystartdirection, 1), enemydirection, 1);
        enemyframesperposition = Primitive.SetArrayValue(3, enemyframesperposition, 1);
        enemyframecounter = Primitive.SetArrayValue(1, enemyframecounter, 1);
        enemydistancepermove = Primitive.SetArrayValue(5, enemydistancepermove, 1);
        isenemyalive = Primitive.SetArrayValue("true", isenemyalive, 1);
        // Player starts in column 3, row 10; with boxsize 30 from gamesetup that is pixel (300 +
        // 90, 120 + 300) = (390, 420).
        playerxarray = 3;
        playeryarray = 10;
        playerx = levelleft + (boxsize * playerxarray);
        playery = leveltop + (boxsize * playeryarray);
        // Enemy starts at column 10, row 10, pixel (600, 420), the bottom of its bounce range.
        enemyx = Primitive.SetArrayValue((levelleft + (boxsize * 10)), enemyx, 1);
        enemyy = Primitive.SetArrayValue((leveltop + (boxsize * 10)), enemyy, 1);
        // Draws the border and static cells onto the window background first, then places the
        // sprites on top.
        levelborder();
        placelevelobjects();
        initializeplayer();
        updatejumplengthcounter();
        // The timer starts after all drawing, so setup time is not counted; istimerrunning turns
        // on clock drawing in updatetimeronscreen.
        leveltimer = 0;
        counthundredthsofsecond = 0;
        levelstarttime = Clock.ElapsedMilliseconds;
        istimerrunning = "True";
    }

    internal static void initializeplayer()
    {
        // Placed before it is shown, so the hidden sprite first appears at its start cell.
        Shapes.Move(player, playerx, playery);
        Shapes.ShowShape(player);
        playerdirection = 1;
        jumplength = 1;
        // max is 3 min is 1
        minjumplength = 1;
        maxjumplength = 3;
    }

    internal static void levelborder()
    {
        // Draws four black bars one box thick around the 10 by 10 interior. The top and bottom
        // bars span 12 boxes (360 px) at rows 0 and 11, and the left and right bars span rows
        // 1..10 at columns 0 and 11.
        GraphicsWindow.BrushColor = "Black";
        //top
        GraphicsWindow.FillRectangle(levelleft, leveltop, (boxsize * levelwidthinsquares) + (2 * boxsize), boxsize);
        //bottom
        GraphicsWindow.FillRectangle(levelleft, leveltop + (boxsize * levelheightinsquares) + boxsize, (boxsize * levelwidthinsquares) + (2 * boxsize), boxsize);
        // left
        GraphicsWindow.FillRectangle(levelleft, leveltop + boxsize, boxsize, levelheightinsquares * boxsize);
        // right
        GraphicsWindow.FillRectangle(levelleft + (boxsize * levelwidthinsquares) + boxsize, leveltop + boxsize, boxsize, levelheightinsquares * boxsize);
    }

    internal static void placelevelobjects()
    {
        // Scans rows 1..levelheightinsquares and columns 1..levelwidthinsquares. x, y and
        // currentobject are shared fields that drawlevelshapes and setcorrectcolor read, so they
        // must be set before that call.
        y = 1;
        while (true)
        {
            if ((Primitive.ConvertToBoolean(y <= levelheightinsquares))==false)
            {
                break;
            };
            x = 1;
            while (true)
            {
                if ((Primitive.ConvertToBoolean(x <= levelwidthinsquares))==false)
                {
                    break;
                };
                currentobject = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, y), x);
                // Type 0 cells are left as background.
                if ((Primitive.ConvertToBoolean(currentobject != 0))==true)
                {
                    drawlevelshapes();
                };
                x += 1;
            }
            y += 1;
        }
        // The enemy shape is shown only after the grid is painted.
        Shapes.Move(Primitive.GetArrayValue(enemy, 1), Primitive.GetArrayValue(enemyx, 1), Primitive.GetArrayValue(enemyy, 1));
        Shapes.ShowShape(Primitive.GetArrayValue(enemy, 1));
    }

    internal static void drawlevelshapes()
    {
        // setcorrectcolor picks the brush from currentobject. The circle's top-left is at
        // levelleft + boxsize * x, so column 1 sits just right of the left border, and cells are
        // painted on the background rather than created as movable shapes.
        setcorrectcolor();
        GraphicsWindow.FillEllipse(levelleft + (boxsize * x), leveltop + (boxsize * y), boxsize, boxsize);
    }

    internal static void processinput()
    {
        // _Main already checks for normal mode; this repeat leaves the method doing nothing if it
        // is called in another mode.
        if (((Primitive.ConvertToBoolean(mode == "normal"))==true))
        {
            // Up and Down change the jump length at once and never enter the action queue, so they
            // work even in the middle of a jump.
            processupdownkeys();
            placemostrecentkeypressincurrornextpointer();
            // An action runs for frames 1..6, calling its handler each frame. On the frame when
            // the counter exceeds 6, no handler runs and the queue advances, so one action lasts 7
            // frames, 140 ms at 50 fps.
            if ((Primitive.ConvertToBoolean(Primitive.op_Or((keyflagcurrent > 0), (keyflagnext > 0))))==true)
            {
                if ((Primitive.ConvertToBoolean(playermoveframecounter > 6))==true)
                {
                    transitiontonextkeypress();
                }
                else
                {
                    callproperkeyhandler();
                    playermoveframecounter += 1;
                }
                ;
            };
            // Tests the player's grid cell, which the move checks already updated on frame 1 of a
            // jump. The clock therefore stops as the jump starts, and moveframe6 switches mode
            // when the jump ends.
            if ((Primitive.ConvertToBoolean(Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, playeryarray), playerxarray) == 5))==true)
            {
                istimerrunning = "False";
                levelendflag = "True";
            };
        }
        ;
    }

    internal static void processupdownkeys()
    {
        // Applies at most one pending Up or Down per frame and clears it; since both share
        // updownflag, a later press in the same frame replaces an earlier one.
        if ((Primitive.ConvertToBoolean(updownflag == 1))==true)
        {
            keyup();
            updownflag = 0;
        }
        else
        {
            if ((Primitive.ConvertToBoolean(updownflag == 3))==true)
            {
                keydown();
                updownflag = 0;
            }
            ;
        }
    }

    internal static void placemostrecentkeypressincurrornextpointer()
    {
        // Moves the latest press into the current slot if idle, otherwise into the next slot,
        // replacing any press already queued there. Example: pressing Space and then Right in
        // later frames during a turn leaves Right queued and drops Space.
        if ((Primitive.ConvertToBoolean(keyflag > 0))==true)
        {
            if ((Primitive.ConvertToBoolean(keyflagcurrent == 0))==true)
            {
                keyflagcurrent = keyflag;
            }
            else
            {
                keyflagnext = keyflag;
            }
            ;
            keyflag = 0;
        };
    }

    internal static void transitiontonextkeypress()
    {
        // Promotes the queued press (or 0 if none) and resets per-action state. Clearing
        // ismovehappening here is what keeps a refused up or down jump refused, since checkmoveup
        // and checkmovedown only ever set it to "True".
        keyflagcurrent = keyflagnext;
        keyflagnext = 0;
        ismovehappening = "False";
        playermoveframecounter = 1;
        directionchanged = 0;
    }

    internal static void callproperkeyhandler()
    {
        // Codes come from onkeydown: 5 Space, 4 Left, 2 Right, 6 Q. Q sets mode to "exit", which
        // _Main sees on the next loop pass.
        if ((Primitive.ConvertToBoolean(keyflagcurrent == 5))==true)
        {
            keyspace();
        }
        else
        {
            if ((Primitive.ConvertToBoolean(keyflagcurrent == 4))==true)
            {
                keyleft();
            }
            else
            {
                if ((Primitive.ConvertToBoolean(keyflagcurrent == 2))==true)
                {
                    keyright();
                }
                else
                {
                    if ((Primitive.ConvertToBoolean(keyflagcurrent == 6))==true)
                    {
                        mode = "exit";
                    }
                    ;
                }
            }
        }
        ;
    }

    internal static void keyup()
    {
        // Keeps jumplength within minjumplength..maxjumplength (1..3); at the limit the press is
        // ignored and the counter is not redrawn.
        if ((Primitive.ConvertToBoolean(jumplength < maxjumplength))==true)
        {
            jumplength += 1;
            updatejumplengthcounter();
        };
    }

    internal static void keydown()
    {
        if ((Primitive.ConvertToBoolean(jumplength > minjumplength))==true)
        {
            jumplength -= 1;
            updatejumplengthcounter();
        };
    }

    internal static void updatejumplengthcounter()
    {
        // Erases a 15 by 15 square at (200, 200) before drawing the single digit.
        GraphicsWindow.BrushColor = GraphicsWindow.BackgroundColor;
        GraphicsWindow.FillRectangle(200, 200, 15, 15);
        GraphicsWindow.BrushColor = "Black";
        GraphicsWindow.DrawText(200, 200, jumplength);
    }

    internal static void keyleft()
    {
        // Turning left steps the direction 1 -> 4 -> 3 -> 2 -> 1; the latch limits this to one
        // step per action.
        if ((Primitive.ConvertToBoolean(directionchanged == 0))==true)
        {
            if ((Primitive.ConvertToBoolean(playerdirection == 1))==true)
            {
                playerdirection = 4;
            }
            else
            {
                playerdirection -= 1;
            }
            ;
            directionchanged = 1;
        };
        // Turn animation: frames 1 and 3 show the new heading plus 30 degrees, and frame 5 settles
        // on the heading. Example: turning left from direction 1 shows 300 degrees, then 270.
        if ((Primitive.ConvertToBoolean(playermoveframecounter == 1))==true)
        {
            Shapes.Rotate(player, ((playerdirection - 1) * 90) + 30);
        }
        else
        {
            if ((Primitive.ConvertToBoolean(playermoveframecounter == 3))==true)
            {
                Shapes.Rotate(player, ((playerdirection - 1) * 90) + 30);
            }
            else
            {
                if ((Primitive.ConvertToBoolean(playermoveframecounter == 5))==true)
                {
                    Shapes.Rotate(player, ((playerdirection - 1) * 90));
                };
            }
        }
        ;
    }

    internal static void keyright()
    {
        // Turning right steps 1 -> 2 -> 3 -> 4 -> 1, once per action.
        if ((Primitive.ConvertToBoolean(directionchanged == 0))==true)
        {
            if ((Primitive.ConvertToBoolean(playerdirection == 4))==true)
            {
                playerdirection = 1;
            }
            else
            {
                playerdirection += 1;
            }
            ;
            directionchanged = 1;
        };
        // Frames 1 and 3 show the new heading minus 30 degrees, and frame 5 shows the heading
        // itself. Example: turning right from direction 1 shows 60 degrees, then 90.
        if ((Primitive.ConvertToBoolean(playermoveframecounter == 1))==true)
        {
            Shapes.Rotate(player, ((playerdirection - 1) * 90) - 30);
        }
        else
        {
            if ((Primitive.ConvertToBoolean(playermoveframecounter == 3))==true)
            {
                Shapes.Rotate(player, ((playerdirection - 1) * 90) - 30);
            }
            else
            {
                if ((Primitive.ConvertToBoolean(playermoveframecounter == 5))==true)
                {
                    Shapes.Rotate(player, ((playerdirection - 1) * 90));
                };
            }
        }
        ;
    }

    internal static void keyspace()
    {
        // Frame 1 decides the jump and updates the grid and pixel fields. Frames 2..6 do work only
        // if that check set ismovehappening; otherwise the rest of the action is idle.
        if ((Primitive.ConvertToBoolean(playermoveframecounter == 1))==true)
        {
            checkifvalidmove();
        }
        else
        {
            if ((Primitive.ConvertToBoolean(ismovehappening == "True"))==true)
            {
                if ((Primitive.ConvertToBoolean(playermoveframecounter == 2))==true)
                {
                    moveframe2();
                }
                else
                {
                    if ((Primitive.ConvertToBoolean(playermoveframecounter == 3))==true)
                    {
                        moveframe3();
                    }
                    else
                    {
                        if ((Primitive.ConvertToBoolean(playermoveframecounter == 4))==true)
                        {
                            moveframe4();
                        }
                        else
                        {
                            if ((Primitive.ConvertToBoolean(playermoveframecounter == 5))==true)
                            {
                                moveframe5();
                            }
                            else
                            {
                                if ((Primitive.ConvertToBoolean(playermoveframecounter == 6))==true)
                                {
                                    moveframe6();
                                };
                            }
                        }
                    }
                };
            }
        }
        ;
    }

    internal static void moveframe2()
    {
        // Cleared for frames 2..5 of a jump and set back on frame 6 unless the level ended.
        playercanbehit = "False";
    }

    internal static void moveframe3()
    {
    }

    internal static void moveframe4()
    {
        // The target cell was set by checkifvalidmove on frame 1; the sprite jumps straight there,
        // with no positions in between.
        playerxarray = targetxarray;
        playerx = levelleft + (playerxarray * boxsize);
        playeryarray = targetyarray;
        playery = leveltop + (playeryarray * boxsize);
        Shapes.Move(player, playerx, playery);
    }

    internal static void moveframe5()
    {
    }

    internal static void moveframe6()
    {
        // levelendflag was set by processinput when the landing cell was type 5; only now, at the
        // end of the six-frame jump, does the mode change.
        if ((Primitive.ConvertToBoolean(levelendflag == "True"))==true)
        {
            mode = "LevelCompleteSequence";
        }
        else
        {
            playercanbehit = "True";
        }
    }

    internal static void checkifvalidmove()
    {
        // Recovers the grid cell from pixels, for example (390 - 300) / 30 = 3. The target starts
        // at the current cell, so the axis the jump does not change keeps its value.
        playerxarray = (playerx - levelleft) / boxsize;
        playeryarray = (playery - leveltop) / boxsize;
        targetxarray = playerxarray;
        targetyarray = playeryarray;
        if ((Primitive.ConvertToBoolean(playerdirection == 1))==true)
        {
            checkmoveup();
        }
        else
        {
            if ((Primitive.ConvertToBoolean(playerdirection == 2))==true)
            {
                checkmoveright();
            }
            else
            {
                if ((Primitive.ConvertToBoolean(playerdirection == 3))==true)
                {
                    checkmovedown();
                }
                else
                {
                    if ((Primitive.ConvertToBoolean(playerdirection == 4))==true)
                    {
                        checkmoveleft();
                    };
                }
            }
        }
        ;
    }

    internal static void checkmoveleft()
    {
        // validmove starts "True", and only checkspacesinpathleft can clear it.
        validmove = "True";
        // Example: from column 3 with jumplength 2 the target is column 1; any target below 1 is
        // off the grid and the jump is refused.
        targetxarray = playerxarray - jumplength;
        targettype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), targetxarray);
        if ((Primitive.ConvertToBoolean(targetxarray < 1))==true)
        {
            ismovehappening = "False";
        }
        else
        {
            // Every cell from one left of the player to the target is tested, including the
            // landing cell.
            checkspacesinpathleft();
        }
        ;
        // On success the grid and pixel x are updated now, on frame 1; moveframe4 later moves the
        // sprite to the same cell.
        if ((Primitive.ConvertToBoolean(ismovehappening == "True"))==true)
        {
            playerxarray -= jumplength;
            playerx = levelleft + (playerxarray * boxsize);
        };
    }

    internal static void checkspacesinpathleft()
    {
        // Checks columns playerxarray - 1 down to playerxarray - jumplength on the current row.
        // Any type-2 cell clears validmove, and the final test overrides the "True" set by open
        // cells, so one blocker anywhere on the path refuses the jump. Example: in row 10 from
        // column 3, column 2 is type 2, so a left jump of any length fails.
        spaceonpath = 1;
        while (true)
        {
            if ((Primitive.ConvertToBoolean(spaceonpath <= jumplength))==false)
            {
                break;
            };
            spaceonpathxarray = playerxarray - spaceonpath;
            spaceonpathtype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), spaceonpathxarray);
            if ((Primitive.ConvertToBoolean(spaceonpathtype != 2))==true)
            {
                ismovehappening = "True";
            }
            else
            {
                validmove = "False";
            }
            ;
            spaceonpath += 1;
        }
        ;
        if ((Primitive.ConvertToBoolean(validmove == "False"))==true)
        {
            ismovehappening = "False";
        };
    }

    internal static void checkmoveright()
    {
        validmove = "True";
        targetxarray = playerxarray + jumplength;
        targettype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), targetxarray);
        // Columns beyond levelwidthinsquares (10) are off the grid.
        if ((Primitive.ConvertToBoolean(targetxarray > levelwidthinsquares))==true)
        {
            ismovehappening = "False";
        }
        else
        {
            checkspacesinpathright();
        }
        ;
        if ((Primitive.ConvertToBoolean(ismovehappening == "True"))==true)
        {
            playerxarray += jumplength;
            playerx = levelleft + (playerxarray * boxsize);
        };
    }

    internal static void checkspacesinpathright()
    {
        // Mirrors the left check over columns playerxarray + 1 to playerxarray + jumplength.
        // Example: in row 10 from column 3, column 4 is type 2, so every right jump fails there.
        spaceonpath = 1;
        while (true)
        {
            if ((Primitive.ConvertToBoolean(spaceonpath <= jumplength))==false)
            {
                break;
            };
            spaceonpathxarray = playerxarray + spaceonpath;
            spaceonpathtype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), spaceonpathxarray);
            if ((Primitive.ConvertToBoolean(spaceonpathtype != 2))==true)
            {
                ismovehappening = "True";
            }
            else
            {
                validmove = "False";
            }
            ;
            spaceonpath += 1;
        }
        ;
        if ((Primitive.ConvertToBoolean(validmove == "False"))==true)
        {
            ismovehappening = "False";
        };
    }

    internal static void checkmovedown()
    {
        // Up and down test only the landing cell, so cells between the player and the target are
        // jumped over whatever their type; the limit 11 allows rows up to 10.
        targetyarray = playeryarray + jumplength;
        targettype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), targetxarray);
        // Example: from row 10 with jumplength 1 the target row is 11, so a downward jump from the
        // bottom row is refused and ismovehappening stays "False".
        if ((Primitive.ConvertToBoolean(Primitive.op_And((targetyarray < 11), (targettype != 2))))==true)
        {
            ismovehappening = "True";
            playeryarray += jumplength;
            playery = leveltop + (playeryarray * boxsize);
        };
    }

    internal static void checkmoveup()
    {
        // Example: from column 3, row 10 with jumplength 3 the target is row 7, column 3, which is
        // type 0, so the jump is taken without rows 9 and 8 being checked.
        targetyarray = playeryarray - jumplength;
        targettype = Primitive.GetArrayValue(Primitive.GetArrayValue(levelarray, targetyarray), targetxarray);
        if ((Primitive.ConvertToBoolean(Primitive.op_And((targetyarray > 0), (targettype != 2))))==true)
        {
            ismovehappening = "True";
            playeryarray -= jumplength;
            playery = leveltop + (playeryarray * boxsize);
        };
    }

    internal static void setcorrectcolor()
    {
        // Maps cell types to the same colours gamesetup used for the object and cursor ellipses: 1
        // white, 2 black, 3 grey, 4 blue, 5 yellow, 6 red. Other values leave the brush unchanged.
        if ((Primitive.ConvertToBoolean(currentobject == 1))==true)
        {
            GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 255, 255);
        }
        else
        {
            if ((Primitive.ConvertToBoolean(currentobject == 2))==true)
            {
                GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(0, 0, 0);
            }
            else
            {
                if ((Primitive.ConvertToBoolean(currentobject == 3))==true)
                {
                    GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(100, 100, 100);
                }
                else
                {
                    if ((Primitive.ConvertToBoolean(currentobject == 4))==true)
                    {
                        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(0, 0, 255);
                    }
                    else
                    {
                        if ((Primitive.ConvertToBoolean(currentobject == 5))==true)
                        {
                            GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 255, 0);
                        }
                        else
                        {
                            if ((Primitive.ConvertToBoolean(currentobject == 6))==true)
                            {
                                GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 0, 0);
                            };
                        }
                    }
                }
            }
        }
        ;
    }

    internal static void gamesetup()
    {
        // Events are hooked first; the handlers only set flags, which the main loop reads each
        // frame.
        GraphicsWindow.MouseDown += onmousedown;
        GraphicsWindow.MouseUp += onmouseup;
        GraphicsWindow.KeyDown += onkeydown;
        GraphicsWindow.KeyUp += onkeyup;
        // The window stays hidden while it is coloured and resized, then it is shown.
        GraphicsWindow.Hide();
        GraphicsWindow.BackgroundColor = "Green";
        GraphicsWindow.Title = "Teleporter";
        gw = 1000;
        gh = 680;
        gt = 0;
        gl = 0;
        GraphicsWindow.PenWidth = 1;
        // The window size follows the desktop size less 15 px across and 80 px down.
        GraphicsWindow.Width = (Desktop.Width) - 15;
        GraphicsWindow.Height = (Desktop.Height) - 80;
        GraphicsWindow.Top = gt;
        GraphicsWindow.Left = gl;
        GraphicsWindow.Show();
        GraphicsWindow.CanResize = "False";
        // All input flags and held-key latches start clear, so the first key press is accepted.
        inputignored = "False";
        keyflag = 0;
        keyflagcurrent = 0;
        keyflagnext = 0;
        updownflag = 0;
        mouseleftflag = 0;
        mouserightflag = 0;
        keydownheld = "False";
        keyleftheld = "False";
        keyrightheld = "False";
        keyupheld = "False";
        keyq = "False";
        keyspaceheld = "False";
        mouseleft = "False";
        mouseright = "False";
        playercanbehit = "True";
        playermoveframecounter = 1;
        ismovehappening = "False";
        directionchanged = 0;
        leveltimer = 0;
        levelstarttime = 0;
        hundredthsofsecond = 0;
        seconds = 0;
        minutes = 0;
        istimerrunning = "False";
        levelendflag = "False";
        // _Main replaces this with "HardSetToLevel1" right after gamesetup returns.
        mode = "normal";
        framerate = 50;
        // 50 fps gives delayandtimers a 20 ms frame budget.
        frametime = 1000 / framerate;
        // boxsize must be set before the ellipses below and before setuplevel1, which size and
        // place everything from it.
        boxsize = 30;
        numavailobjects = 6;
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(0, 0, 0);
        // For each type 1..6, one hidden object ellipse and one hidden cursor ellipse are created
        // with the brush colour current at creation, matching setcorrectcolor's colour for that
        // type.
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 2);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 2);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 2));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 2));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(100, 100, 100);
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 3);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 3);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 3));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 3));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(0, 0, 255);
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 4);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 4);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 4));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 4));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 255, 0);
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 5);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 5);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 5));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 5));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 0, 0);
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 6);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 6);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 6));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 6));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 255, 255);
        @object = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), @object, 1);
        cursor = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), cursor, 1);
        Shapes.HideShape(Primitive.GetArrayValue(@object, 1));
        Shapes.HideShape(Primitive.GetArrayValue(cursor, 1));
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 0, 255);
        // player images added
        playerimage = Primitive.SetArrayValue(ImageList.LoadImage(Program.Directory + @"/Player.png"), playerimage, 1);
        player = Primitive.SetArrayValue(Shapes.AddImage(Primitive.GetArrayValue(playerimage, 1)), player, 1);
        Shapes.HideShape(Primitive.GetArrayValue(player, 1));
        player = Primitive.GetArrayValue(player, 1);
        GraphicsWindow.BrushColor = GraphicsWindow.GetColorFromRGB(255, 0, 0);
        enemy = Primitive.SetArrayValue((Shapes.AddEllipse(boxsize, boxsize)), enemy, 1);
        Shapes.HideShape(Primitive.GetArrayValue(enemy, 1));
        // Each row is a Small Basic array string keyed by column number, so
        // levelarray[row][column] gives a cell type. Row 10 holds the player's start cell (column
        // 3, type 4), and row 5, column 10 holds the only type-5 cell.
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=0;4=2;5=0;6=0;7=0;8=2;9=2;10=2", levelarray, 1);
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=0;4=2;5=0;6=0;7=0;8=2;9=2;10=2", levelarray, 2);
        levelarray = Primitive.SetArrayValue("1=0;2=2;3=0;4=2;5=3;6=3;7=3;8=2;9=2;10=2", levelarray, 3);
        levelarray = Primitive.SetArrayValue("1=0;2=0;3=0;4=2;5=3;6=3;7=3;8=2;9=2;10=2", levelarray, 4);
        levelarray = Primitive.SetArrayValue("1=0;2=2;3=0;4=2;5=0;6=0;7=0;8=0;9=2;10=5", levelarray, 5);
        levelarray = Primitive.SetArrayValue("1=0;2=2;3=0;4=0;5=0;6=0;7=0;8=2;9=2;10=0", levelarray, 6);
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=0;4=2;5=0;6=0;7=0;8=2;9=0;10=0", levelarray, 7);
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=0;4=2;5=3;6=3;7=0;8=2;9=0;10=0", levelarray, 8);
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=0;4=2;5=0;6=0;7=0;8=0;9=0;10=0", levelarray, 9);
        levelarray = Primitive.SetArrayValue("1=2;2=2;3=4;4=2;5=0;6=0;7=0;8=0;9=0;10=0", levelarray, 10);
    }

    internal static void delayandtimers()
    {
        // Pads each frame to frametime. Example: a frame that took 7 ms waits 13 ms; a frame over
        // 20 ms gets no delay, and the loop runs slower.
        delay = frametime - (Clock.ElapsedMilliseconds - start);
        if ((Primitive.ConvertToBoolean(delay > 0))==true)
        {
            Program.Delay(delay);
        };
    }

    internal static void onkeydown()
    {
        // The held flags ignore key auto-repeat: each physical press registers once until onkeyup
        // clears its flag. Up and Down go to updownflag, the others to keyflag, where a later
        // press in the same frame replaces an earlier one.
        if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Up"), (keyupheld == "False"))))==true)
        {
            keyupheld = "True";
            updownflag = 1;
        }
        else
        {
            if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Down"), (keydownheld == "False"))))==true)
            {
                keydownheld = "True";
                updownflag = 3;
            }
            ;
        }
        if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Left"), (keyleftheld == "False"))))==true)
        {
            keyleftheld = "True";
            keyflag = 4;
        }
        else
        {
            if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Right"), (keyrightheld == "False"))))==true)
            {
                keyrightheld = "True";
                keyflag = 2;
            }
            ;
        }
        if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Space"), (keyspaceheld == "False"))))==true)
        {
            keyspaceheld = "True";
            keyflag = 5;
        }
        ;
        if ((Primitive.ConvertToBoolean(Primitive.op_And((GraphicsWindow.LastKey == "Q"), (keyq == "False"))))==true)
        {
            keyq = "True";
            keyflag = 6;
        };
    }

    internal static void onkeyup()
    {
        // Clears the held latch for the released key named by LastKey, so that key can register
        // again.
        if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Up"))==true)
        {
            keyupheld = "False";
        }
        else
        {
            if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Down"))==true)
            {
                keydownheld = "False";
            }
            else
            {
                if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Left"))==true)
                {
                    keyleftheld = "False";
                }
                else
                {
                    if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Right"))==true)
                    {
                        keyrightheld = "False";
                    }
                    else
                    {
                        if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Space"))==true)
                        {
                            keyspaceheld = "False";
                        }
                        else
                        {
                            if ((Primitive.ConvertToBoolean(GraphicsWindow.LastKey == "Q"))==true)
                            {
                                keyq = "False";
                            };
                        }
                    }
                }
            }
        }
        ;
    }

    internal static void onmousedown()
    {
        // Acts only when mode is "LevelBuilder"; each button plays a sound and sets both a held
        // state and a flag.
        if ((Primitive.ConvertToBoolean(mode == "LevelBuilder"))==true)
        {
            if ((Primitive.ConvertToBoolean(Mouse.IsLeftButtonDown == "True"))==true)
            {
                Sound.PlayClick();
                mouseleft = "True";
                mouseleftflag = 1;
            }
            ;
            if ((Primitive.ConvertToBoolean(Mouse.IsRightButtonDown == "True"))==true)
            {
                Sound.PlayChime();
                mouseright = "True";
                mouserightflag = 1;
            };
        };
    }

    internal static void onmouseup()
    {
        // Clears the held state of any button no longer down; mouseleftflag and mouserightflag are
        // left as they are.
        if ((Primitive.ConvertToBoolean(Mouse.IsLeftButtonDown == "False"))==true)
        {
            mouseleft = "False";
        };
        if ((Primitive.ConvertToBoolean(Mouse.IsRightButtonDown == "False"))==true)
        {
            mouseright = "False";
        };
    }
}
