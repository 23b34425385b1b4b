/*
 * Tests drive the menu's page carousel through HorizontalScrollSnap and check where pages end up:
 * a tap on a neighbouring page or a fast swipe moves one page, and the page and its image are
 * stored in GameDataManager. They also cover scaling by distance, shadows that follow the
 * pictures, the idle bounce, re-centring after a visit to the puzzle, the carousel's two ends, and
 * adding and removing pages. Each test begins on page 0 of a freshly started menu.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Xunit;

public class CarouselTests : Play
{
    /// <summary>
    /// Looked up again on every use, so after a scene reload it returns the new carousel's
    /// component.
    /// </summary>
    static HorizontalScrollSnap Snap => Get<HorizontalScrollSnap>("Carousel");
    /// <summary>
    /// A page counts as centred when its image's world x rounds to 0 at two decimals.
    /// </summary>
    static float X(string name) => Find(name).transform.position.x;
    /// <summary>
    /// Read from the game-data singleton rather than from the snap, so the asserts prove that the
    /// move was stored as well as shown.
    /// </summary>
    static int Page => GameDataManager.instance.iActualPage;

    [Fact]
    public void Tapping_a_neighbour_or_swiping_fast_moves_one_page_and_stores_it()
    {
        Tap("page1");
        // Four seconds lets the tap's page move finish before the stored page is read.
        Wait(4);
        Assert.Equal(1, Page);
        Assert.Equal("picture1", GameDataManager.instance.levelImage.name);
        Assert.Equal(0, X("image1"), 2);

        Tap("page0");
        Wait(4);
        Assert.Equal(0, Page);
        Assert.Equal("picture0", GameDataManager.instance.levelImage.name);

        // A drag of -400 pushes the content left, which brings in the next page; +400 below goes
        // back one page.
        Host.Drag(Find("Carousel"), -400);
        Wait(2);
        Assert.Equal(1, Page);
        Assert.Equal(0, X("image1"), 2);
        Host.Drag(Find("Carousel"), 400);
        Wait(2);
        Assert.Equal(0, Page);
        Assert.Equal(0, X("image0"), 2);
    }

    [Fact]
    public void Pages_scale_by_distance_while_moving_and_their_shadows_follow()
    {
        Tap("page1");
        // Image1 is sampled at 2.8 s and again at 3.1 s: partway through it lies between 0.41 and
        // 0.79, and it keeps growing toward a cap of 0.8 as it nears the centre.
        Wait(2.8f);
        float early = Find("image1").transform.localScale.x;
        Wait(0.3f);
        float later = Find("image1").transform.localScale.x;
        Assert.InRange(early, 0.41f, 0.79f);
        Assert.InRange(later, early + 0.01f, 0.8f);
        // Shadow i must keep the same world x as picture i for each of the first three pages.
        for (int i = 0; i < 3; i++)
            Assert.Equal(X("picture" + i), X("shadow" + i), 2);
    }

    [Fact]
    public void Left_alone_it_bounces_every_five_seconds_and_moves_right_on_the_third_bounce()
    {
        // Timeline: above 0.8 at 0.2 s (first bounce), back to exactly 0.8 at 1.2 s, above 0.8
        // again at 5.3 s, still page 0 at 10.8 s, page 1 at 14.8 s.
        Wait(0.2f);
        Assert.True(Find("image0").transform.localScale.x > 0.8f);
        Wait(1);
        Assert.Equal(0.8f, Find("image0").transform.localScale.x, 3);
        Wait(4.1f);
        Assert.True(Find("image0").transform.localScale.x > 0.8f);
        Wait(5.5f);
        Assert.Equal(0, Page);
        Wait(4);
        Assert.Equal(1, Page);
    }

    [Fact]
    public void The_stored_page_is_centred_again_on_return_to_the_menu()
    {
        Tap("page1");
        Wait(4);
        Tap("Button_play");
        Tap("Button_menu");
        // A tenth of a second after the menu reloads, the new carousel already shows page 1
        // centred, so the stored page is applied at start and not animated.
        Wait(0.1f);
        Assert.Equal(1, Snap.CurrentPage);
        Assert.Equal(0, X("image1"), 2);
    }

    [Fact]
    public void Tapping_the_centred_picture_zooms_it_and_starts_the_puzzle_as_the_play_button_does()
    {
        Tap("page0");
        Wait(0.3f);
        // Tapping the page that is already centred enlarges its image past the resting 0.8; at 0.3
        // s the puzzle scene is not yet loaded, and by 0.7 s it is.
        Assert.InRange(Find("image0").transform.localScale.x, 0.83f, 0.88f);
        Assert.DoesNotContain("scene loaded: hra", Said());
        Wait(0.4f);
        Assert.Contains("scene loaded: hra", Said());

        Tap("Button_menu");
        Tap("Button_play");
        Assert.Contains("scene loaded: hra", Said());
    }

    [Fact]
    public void The_page_stays_within_the_carousel_ends()
    {
        // Dragging toward the previous page while on page 0 leaves page 0 centred.
        Host.Drag(Find("Carousel"), 400);
        Wait(2);
        Assert.Equal(0, Page);
        Assert.Equal(0, X("image0"), 2);

        // Page 11 is the last of the 12 pages; dragging past it or asking for screen 12 leaves
        // page 11.
        Snap.GoToScreen(11);
        Wait(3);
        Assert.Equal(11, Page);
        Host.Drag(Find("Carousel"), -400);
        Wait(2);
        Assert.Equal(11, Page);
        Assert.Equal(0, X("image11"), 2);
        Snap.GoToScreen(12);
        Wait(1);
        Assert.Equal(11, Page);
    }

    [Fact]
    public void Pages_can_be_removed_and_added_again()
    {
        var pages = Find("Pages").transform;
        Snap.GoToScreen(11);
        Wait(3);
        // Removing the current last page shifts the current page back to 10; a second RemoveChild
        // at the same index, now out of range, yields null.
        Snap.RemoveChild(11, out GameObject removed);
        Assert.Equal("page11", removed.name);
        Assert.Equal(11, pages.childCount);
        Assert.Equal(10, Snap.CurrentPage);
        Snap.RemoveChild(11, out GameObject none);
        Assert.Null(none);

        // AddChild puts the page back under Pages, bringing the count back to 12.
        Snap.AddChild(removed);
        Assert.Equal(12, pages.childCount);
        Assert.Same(pages, removed.transform.parent);

        // All 12 pages are returned in child order starting with page0, and the current page
        // resets to 0.
        Snap.RemoveAllChildren(out GameObject[] all);
        Assert.Equal(12, all.Length);
        Assert.Equal("page0", all[0].name);
        Assert.Equal(0, pages.childCount);
        Assert.Equal(0, Snap.CurrentPage);
    }
}
