/*
 * Tests start the puzzle scene from the menu and play it with the pointer through Host.Press, Move
 * and Release. They check how pieces are cut and scattered for each size, the tutorial hand,
 * picking, carrying and snapping, and the return flight. Further tests cover the drop limits
 * beside the board, depth swaps, the guarded menu button, winning, Solve and Reset, and the
 * camera's size and shake. PuzzleScript's private cell centres and piece array are read by
 * reflection and serve as targets throughout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests : Play
{
    static PuzzleScript Puzzle => Get<PuzzleScript>("Puzzle");
    /// <summary>
    /// Field looks up private fields by their name, so renaming puzzleCenters or _pieces breaks
    /// these tests at run time, not at compile time.
    /// </summary>
    static Vector2[] Centers => Field<Vector2[]>(Puzzle, "puzzleCenters");
    static GameObject Piece(int i) => Find("p" + i);
    static GameObject[] Pieces => Field<GameObject[]>(Puzzle, "_pieces");

    static void StartPuzzle(string mode = "mode3x2")
    {
        Tap(mode);
        Tap("Button_play");
        // One frame lets the puzzle scene run its start before pieces are looked up; mode3x2 gives
        // six pieces.
        Host.Step();
    }

    static void Press(Vector3 world)
    {
        // World positions are turned into screen points through the main camera, which is how
        // Host's pointer calls take them.
        var s = Camera.main.WorldToScreenPoint(world);
        Host.Press(s.x, s.y);
    }

    /// <summary>Moves the pointer so that the held piece, carried 1.5 above it, lies at world, and lets go.</summary>
    static void DropAt(Vector3 world)
    {
        // The pointer goes 1.5 units below the target because the held piece rides 1.5 above it,
        // as the pick test shows: pointer at the origin, piece at (0, 1.5).
        var s = Camera.main.WorldToScreenPoint(world + new Vector3(0, -1.5f, 0));
        Host.Move(s.x, s.y);
        Host.Release();
    }

    static void Drag(GameObject piece, Vector3 to)
    {
        Press(piece.transform.position);
        DropAt(to);
        // The 0.3 s wait lets a snap or return start before the caller asserts.
        Wait(0.3f);
    }

    static void AssertAt(Vector2 expected, GameObject piece)
    {
        // Only x and y are compared, because picking and dropping change a piece's depth.
        Assert.Equal(expected.x, piece.transform.position.x, 3);
        Assert.Equal(expected.y, piece.transform.position.y, 3);
    }

    static void AssertSmall(GameObject piece)
    {
        // 0.4 is the scale of a piece waiting beside the board; a held piece is at 1.
        Assert.Equal(0.4f, piece.transform.localScale.x, 3);
        Assert.Equal(0.4f, piece.transform.localScale.y, 3);
    }

    [Fact]
    public void Each_size_cuts_its_pieces_with_its_tile_set_tilted_and_stacked_left_of_the_board()
    {
        // tiles joins, for each piece, its mask sprite's name from the fifth character onward;
        // count divided by perColumn gives the columns: 6/3 = 2, 12/4 = 3, 24/6 = 4.
        var modes = new (string button, int count, int perColumn, string tiles)[]
        {
            ("mode3x2", 6, 3, "202232"),
            ("mode4x3", 12, 4, "203231102032"),
            ("mode6x3", 24, 6, "203032311110011113230302"),
        };
        foreach (var mode in modes)
        {
            StartPuzzle(mode.button);
            var pieces = Pieces;
            Assert.Equal(mode.count, pieces.Length);
            Assert.Equal(mode.tiles, string.Concat(pieces.Select(p => p.transform.GetChild(0).GetComponent<SpriteMask>().sprite.name.Substring(4))));
            Assert.All(pieces, p =>
            {
                AssertSmall(p);
                float tilt = p.transform.eulerAngles.z;
                // eulerAngles gives a negative tilt as 330 to 360, so this keeps the tilt within
                // ±30; 329.99 allows for float rounding.
                Assert.True(tilt < 30 || tilt >= 329.99f);
                Assert.True(p.transform.position.x < -2.6f);
            });
            Assert.Equal(mode.count / mode.perColumn, pieces.Select(p => System.Math.Round(p.transform.position.x, 2)).Distinct().Count());
            // Every piece gets its own depth.
            Assert.Equal(mode.count, pieces.Select(p => p.transform.position.z).Distinct().Count());
            if (mode.count > 6)
            {
                // The top-right corner, like piece 1, has its tab at the bottom: the same crop rows.
                (float, float, float) crop(int i)
                {
                    var picture = pieces[i].transform.GetChild(1);
                    var rect = picture.GetComponent<SpriteRenderer>().sprite.rect;
                    return (rect.y, rect.height, picture.localPosition.y);
                }
                // For 4x3 this compares piece 3 with piece 1, and for 6x3 piece 5 with piece 1,
                // using the picture child's sprite rect rows and local y.
                Assert.Equal(crop(1), crop(mode.perColumn - 1));
            }
            // Back to the menu so the next size starts from a fresh scene.
            Tap("Button_menu");
        }
    }

    [Fact]
    public void The_tutorial_hand_carries_a_copy_of_piece_0_to_its_place_every_5_s_until_the_first_pick()
    {
        StartPuzzle();
        Wait(2.5f);
        var copy = Find("p0(Clone)");
        // The hand's copy at 2.5 s has its collider off, so it cannot be picked, and it sits on
        // cell 0 together with the Hand.
        Assert.False(copy.GetComponent<BoxCollider2D>().enabled);
        AssertAt(Centers[0], copy);
        AssertAt(Centers[0], Find("Hand"));
        Wait(2.6f);
        var second = Find("p0(Clone)");
        Assert.NotSame(copy, second);
        // By 5.1 s a new copy has replaced the old one, which Unity's overloaded bool now reports
        // as destroyed.
        Assert.False(copy);

        // The first pick removes the hand and its copy, and none comes back six seconds later.
        Drag(Piece(3), new Vector3(-6, -4, 0));
        Assert.Null(Find("Hand"));
        Assert.False(second);
        Wait(6);
        Assert.Null(Find("p0(Clone)"));
    }

    [Fact]
    public void A_picked_piece_grows_straightens_follows_and_snaps_on_its_own_cell()
    {
        StartPuzzle();
        var piece = Piece(4);
        float baseZ = piece.GetComponent<IndexScript>().baseZPos;
        Press(piece.transform.position);
        Wait(0.3f);
        // While held, the piece is at full scale, upright and at depth -8, in front of the pieces
        // waiting beside the board.
        Assert.Equal(Vector3.one, piece.transform.localScale);
        Assert.Equal(0, piece.transform.eulerAngles.z, 3);
        Assert.Equal(-8, piece.transform.position.z, 3);
        var s = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0));
        Host.Move(s.x, s.y);
        AssertAt(new Vector2(0, 1.5f), piece);

        Said();
        DropAt(Centers[4]);
        // After a snap onto its own cell the piece gets back its base depth, is marked placed and
        // hides child 2; the snap plays ps3 and a sound and shakes the camera, which settles
        // within 0.2 s.
        Host.Step();
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        AssertAt(Centers[4], piece);
        Assert.Equal(baseZ, piece.transform.position.z, 3);
        Assert.True(piece.GetComponent<IndexScript>().isPlaced);
        Assert.False(piece.transform.GetChild(2).gameObject.activeSelf);
        var said = Said();
        Assert.Contains("particles: ps3", said);
        Assert.Contains("sound: sfx_put_piece", said);
        Wait(0.2f);
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
    }

    [Fact]
    public void A_piece_dropped_elsewhere_on_the_board_flies_back_and_one_left_of_it_stays()
    {
        StartPuzzle();
        var piece = Piece(1);
        var origin = piece.transform.position;
        Drag(piece, Centers[2]);
        Wait(0.3f);
        // A piece dropped on another cell stays there briefly, unplaced, then within about a
        // second is back at its start, small again, with a return sound.
        AssertAt(Centers[2], piece);
        Assert.False(piece.GetComponent<IndexScript>().isPlaced);
        Said();
        Wait(1);
        Assert.Equal(origin, piece.transform.position);
        AssertSmall(piece);
        Assert.Contains("sound: sfx_return_piece", Said());

        // A drop beside the board, at (-5, -3.5), keeps the piece there at its small size.
        Drag(piece, new Vector3(-5, -3.5f, 0));
        Wait(1);
        AssertAt(new Vector2(-5, -3.5f), piece);
        AssertSmall(piece);
    }

    [Fact]
    public void A_drop_snaps_just_inside_half_a_cell_and_not_just_outside()
    {
        StartPuzzle();
        // Three cells across ten units gives a 3.33 cell and a half of 1.667; 0.05 inside snaps
        // and 0.05 outside does not; vertically the half is 1.75.
        float half = 10f / 3 / 2;
        Drag(Piece(0), Centers[0] + new Vector2(half - 0.05f, 0));
        Assert.True(Piece(0).GetComponent<IndexScript>().isPlaced);
        AssertAt(Centers[0], Piece(0));
        Drag(Piece(1), Centers[1] + new Vector2(half + 0.05f, 0));
        Assert.False(Piece(1).GetComponent<IndexScript>().isPlaced);
        // Waits for piece 1's return flight before the next drag.
        Wait(1.3f);
        Drag(Piece(2), Centers[2] + new Vector2(0, -1.75f + 0.05f));
        Assert.True(Piece(2).GetComponent<IndexScript>().isPlaced);
    }

    [Fact]
    public void A_piece_left_beside_the_board_is_kept_below_4_5_and_right_of_minus_9()
    {
        StartPuzzle();
        // A drop at (-9.6, 4.9) is clamped to (-9, 4.5); (-4, 4.2) is inside both limits and kept.
        Drag(Piece(0), new Vector3(-9.6f, 4.9f, 0));
        AssertAt(new Vector2(-9, 4.5f), Piece(0));
        Drag(Piece(1), new Vector3(-4, 4.2f, 0));
        AssertAt(new Vector2(-4, 4.2f), Piece(1));
    }

    [Fact]
    public void A_piece_dropped_on_another_swaps_depth_with_the_frontmost_it_covers()
    {
        StartPuzzle();
        // The lowest z is the front, so First is the frontmost piece and Last the rearmost.
        var byDepth = Pieces.OrderBy(p => p.transform.position.z).ToArray();
        GameObject front = byDepth.First(), back = byDepth.Last();
        float frontZ = front.transform.position.z, backZ = back.transform.position.z;
        Drag(back, front.transform.position);
        Assert.Equal(frontZ, back.transform.position.z, 3);
        Assert.Equal(backZ, front.transform.position.z, 3);
    }

    [Fact]
    public void Neither_a_placed_piece_nor_one_under_the_guarded_menu_button_is_picked()
    {
        StartPuzzle();
        // Once placed, a piece does not respond to a press, so the later drag leaves it on its
        // cell.
        Drag(Piece(0), Centers[0]);
        Press(Piece(0).transform.position);
        DropAt(new Vector3(-5, 0, 0));
        Wait(1);
        AssertAt(Centers[0], Piece(0));

        // A piece dropped on the guard object stays there, and a press at that spot then picks
        // nothing.
        var guard = Find("Collider").transform.position;
        Drag(Piece(1), guard);
        AssertAt(guard, Piece(1));
        Drag(Piece(1), new Vector3(-5, 0, 0));
        AssertAt(guard, Piece(1));
    }

    [Fact]
    public void Placing_the_last_piece_celebrates_with_the_page_s_particles_and_returns_to_the_menu()
    {
        // With page 1 chosen, placing all six pieces plays the win and snow sounds and ps9 and
        // lowers the music; the menu loads between 3 s and 4.5 s later.
        Tap("page1");
        Wait(4);
        StartPuzzle();
        for (int i = 0; i < 6; i++) Drag(Piece(i), Centers[i]);
        var said = Said();
        Assert.Contains("sound: sfx_win", said);
        Assert.Contains("sound: sfx_snow", said);
        Assert.Contains("particles: ps9", said);
        Assert.True(SoundManagerScript.instance.music.volume < 1);
        Wait(3);
        Assert.DoesNotContain("scene loaded", Said());
        Wait(1.5f);
        Assert.Contains("scene loaded: Menu", Said());
    }

    [Fact]
    public void Solve_places_every_piece_and_finishes_reset_scatters_and_menu_returns()
    {
        StartPuzzle("mode4x3");
        Tap("Button_solve");
        // Solve puts every piece on its cell at once; for page 0 the finish plays ps6.
        for (int i = 0; i < 12; i++) AssertAt(Centers[i], Piece(i));
        Assert.Contains("particles: ps6", Said());

        Tap("Button_reset");
        for (int i = 0; i < 12; i++)
        {
            // Reset lays out four pieces per column: column i / 4, row i % 4, e.g. piece 5 goes to
            // (-6.1, 1.5), and every piece is unplaced.
            AssertAt(new Vector2(-8 + i / 4 * 1.9f, 4 - i % 4 * 2.5f), Piece(i));
            Assert.False(Piece(i).GetComponent<IndexScript>().isPlaced);
        }
        // The menu still loads within 4.5 s of the solve.
        Wait(4.5f);
        Assert.Contains("scene loaded: Menu", Said());

        StartPuzzle();
        // The menu button clicks and loads the menu at once.
        Tap("Button_menu");
        var said = Said();
        Assert.Contains("sound: sfx_click", said);
        Assert.Contains("scene loaded: Menu", said);
    }

    [Fact]
    public void The_camera_size_follows_the_aspect_and_the_screen_shakes_and_settles()
    {
        // 1920×1080 gives size 5, 1600×1200 gives 6.6 and 2560×1080 gives 5.5; each size is
        // checked in a freshly started puzzle.
        foreach (var (width, height, size) in new[] { (1920, 1080, 5f), (1600, 1200, 6.6f), (2560, 1080, 5.5f) })
        {
            Screen.SetResolution(width, height, true);
            StartPuzzle();
            Assert.Equal(size, Camera.main.orthographicSize);
            Tap("Button_menu");
        }
        StartPuzzle();
        // A shake of 0.2 and 0.5 moves the camera by at most 0.5 after one frame and leaves it at
        // rest by 0.3 s.
        Get<ScreenShake>("Main Camera").VibrateForTime(0.2f, 0.5f);
        Host.Step();
        var shaken = Camera.main.transform.position;
        Assert.NotEqual(new Vector3(0, 0, -10), shaken);
        Assert.True(Vector3.Distance(shaken, new Vector3(0, 0, -10)) <= 0.5f);
        Wait(0.3f);
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
    }
}
