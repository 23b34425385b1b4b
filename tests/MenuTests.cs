/*
 * Tests play the menu scene as a player would: localized texts and the language switch, music and
 * the screen wake lock, buttons sliding in, the size markers, and the parental lock. The lock's
 * addition question guards both settings and quit. AnswerLock and Answer read the question from
 * the screen and pick a button by comparing its text with the sum. Further tests cover the
 * settings panels, quitting, and the sound manager staying silent while sounds are off and fading
 * the music.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    /// <summary>Opens the parental lock from the named button and taps the right (or a wrong) answer.</summary>
    void AnswerLock(string from, bool right)
    {
        // The half-second wait lets the lock panel appear before its texts are read.
        Tap(from);
        Wait(0.5f);
        string answer = Answer();
        // First returns the first button whose match with the sum equals right; because exactly
        // one of the three shows the sum, a wrong button always exists.
        Tap(new[] { "b1", "b2", "b3" }.First(b => (Text(b + "_text") == answer) == right));
    }

    /// <summary>The sum that the lock's question asks for, as the answer buttons show it.</summary>
    static string Answer()
    {
        var sum = Text("Question").Split(' ');
        // The question reads "a + b = ?", so words 0 and 2 are the operands; "7 + 5 = ?" gives
        // "12".
        return (int.Parse(sum[0]) + int.Parse(sum[2])).ToString();
    }

    /// <summary>
    /// Goes through Any, so it also finds inactive objects under the canvas.
    /// </summary>
    static Vector2 Anchored(string name) => ((RectTransform)Any(name).transform).anchoredPosition;

    [Fact]
    public void Opening_the_menu_sets_texts_music_wake_lock_and_slides_the_buttons_in()
    {
        Assert.Equal("Settings", Text("HeadOptions"));
        Assert.Equal("Do you really want to quit?", Text("QuitText"));
        Assert.Contains("music started: menuMusic", Said());
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        // The quit button starts away from its place and reaches anchored zero within half a
        // second; the play button rests at (0, -440).
        Assert.NotEqual(Vector2.zero, Anchored("Button_quit"));
        Wait(0.5f);
        Assert.Equal(Vector2.zero, Anchored("Button_quit"));
        Assert.Equal(Vector2.zero, Anchored("Button_settings"));
        Assert.Equal(new Vector2(0, -440), Anchored("Button_play"));
        Assert.Null(Find("Shadow"));

        var data = GameDataManager.instance;
        var sound = SoundManagerScript.instance;
        Tap("Button_play");
        Tap("Button_menu");
        Wait(0.1f);
        // After a round trip through the puzzle scene, both singletons still exist and are the
        // same instances as before.
        Assert.True(data && sound);
        Assert.Same(data, GameDataManager.instance);
        Assert.Same(sound, SoundManagerScript.instance);
    }

    [Fact]
    public void Language_buttons_reload_every_text_and_unknown_languages_fall_back_to_English()
    {
        Tap("Button_options");
        Tap("German");
        Assert.Equal("Einstellungen", Text("HeadOptions"));
        Assert.Equal("Anleitung", Text("InstructionsLabel"));
        Assert.Equal("Für Eltern", Text("HeadParent"));
        Assert.Equal("Wähle ein Bild und eine Größe." + Environment.NewLine + "Ziehe jedes Teil an seinen Platz.", Text("InstructionText"));
        Tap("Italian");
        Assert.Equal("Impostazioni", Text("HeadOptions"));

        // Czech has no texts here and falls back to English; an unknown id gives the empty string.
        Get<TextManagerMenu>("Canvas").ChangeLangueage("Czech");
        Assert.Equal("Settings", Text("HeadOptions"));
        Assert.Equal(string.Empty, TextManagerMenu.GetString("NO_SUCH_ID"));
    }

    [Fact]
    public void The_system_language_chooses_the_texts_at_start()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // The culture is restored in finally so later tests run under the process's own
            // culture; Reset and Start rebuild the engine under German.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Host.Reset();
            Host.Start();
            Assert.Equal("Einstellungen", Text("HeadOptions"));
        }
        finally { CultureInfo.CurrentUICulture = culture; }
    }

    [Fact]
    public void Choosing_a_size_moves_the_marker_clicks_and_is_kept_on_return()
    {
        Assert.True(Any("Marker0").activeSelf);
        // Clears the log so only the size tap's sounds are checked.
        Said();
        Tap("mode4x3");
        Assert.Equal(1, GameDataManager.instance.iSelectedMode);
        Assert.Contains("sound: sfx_click", Said());
        Assert.False(Any("Marker0").activeSelf);
        Assert.True(Any("Marker1").activeSelf);
        Assert.False(Any("Marker2").activeSelf);

        // Tapping the size that is already chosen plays no click.
        Tap("mode4x3");
        Assert.DoesNotContain("sfx_click", Said());

        Tap("Button_play");
        Tap("Button_menu");
        Wait(0.1f);
        // The chosen marker is still shown when the menu is built again.
        Assert.True(Any("Marker1").activeSelf);
        Assert.False(Any("Marker0").activeSelf);
    }

    [Fact]
    public void The_parental_lock_asks_a_sum_and_only_its_answer_opens_settings()
    {
        Wait(0.5f);
        for (int i = 0; i < 40; i++)
        {
            // Forty rounds, alternating between the two guarded buttons, sample many random
            // questions.
            Tap(i % 2 == 0 ? "Button_settings" : "Button_quit");
            var sum = Text("Question").Split(' ');
            Assert.Equal("= ?", sum[3] + " " + sum[4]);
            int answer = int.Parse(sum[0]) + int.Parse(sum[2]);
            var shown = new[] { "b1", "b2", "b3" }.Select(b => int.Parse(Text(b + "_text"))).ToList();
            // Exactly one of the three buttons shows the sum, and every shown number is between 1
            // and 18.
            Assert.Single(shown, answer);
            Assert.All(shown, n => Assert.InRange(n, 1, 18));
            Wait(0.5f);
            Tap("Button_parent_close");
            Wait(0.5f);
            Assert.Null(Find("ScreenParent"));
        }

        // A wrong answer closes the lock and leaves the menu in place, with the settings button
        // still at zero.
        AnswerLock("Button_settings", right: false);
        Wait(0.5f);
        Assert.Null(Find("ScreenParent"));
        Assert.Null(Find("ScreenOptions"));
        Assert.Equal(Vector2.zero, Anchored("Button_settings"));

        // The right answer opens the options window in place of the main menu.
        AnswerLock("Button_settings", right: true);
        Wait(1);
        Assert.Null(Find("ScreenParent"));
        Assert.Null(Find("ScreenMainMenu"));
        Assert.Equal(Vector2.zero, Anchored("WindowOptions"));
    }

    [Fact]
    public void Each_answer_button_opens_its_screen_only_when_it_holds_the_sum()
    {
        Wait(0.5f);
        foreach (var button in new[] { "b1", "b2", "b3" })
        {
            bool opened = false;
            // Opens quit repeatedly until this button holds the sum; every attempt must open the
            // quit screen exactly when the answer is right, and return to the menu otherwise.
            while (!opened)
            {
                Tap("Button_quit");
                Wait(0.5f);
                bool right = Text(button + "_text") == Answer();
                Tap(button);
                Wait(1);
                Assert.Equal(right, Find("ScreenQuit") != null);
                Assert.Equal(!right, Find("ScreenMainMenu") != null);
                // The assignment ends the loop on a right answer; Button_no then closes the quit
                // window.
                if (opened = right) Tap("Button_no");
                Wait(0.5f);
            }
        }
    }

    [Fact]
    public void Settings_switch_music_and_sounds_and_open_their_panels()
    {
        Wait(0.5f);
        AnswerLock("Button_settings", right: true);
        Wait(1);
        var music = Find("MusicIcon").GetComponent<Image>();
        var sounds = Find("SoundsIcon").GetComponent<Image>();
        Assert.Equal("ic_on", music.sprite.name);
        Said();

        // Each music tap writes a stop or start for menuMusic and swaps the icon between ic_off
        // and ic_on.
        Tap("Button_music");
        Assert.Contains("music stopped: menuMusic", Said());
        Assert.Equal("ic_off", music.sprite.name);
        Tap("Button_music");
        Assert.Contains("music started: menuMusic", Said());
        Assert.Equal("ic_on", music.sprite.name);

        // Switching sounds off makes no click, and switching them back on clicks at once.
        Tap("Button_sounds");
        Assert.Equal("ic_off", sounds.sprite.name);
        Assert.DoesNotContain("sfx_click", Said());
        Tap("Button_sounds");
        Assert.Contains("sound: sfx_click", Said());
        Assert.Equal("ic_on", sounds.sprite.name);

        // Instructions and About each replace the options window, and Back returns to it.
        Tap("Button_instructions");
        Wait(1);
        Assert.Equal(Vector2.zero, Anchored("WindowInstructions"));
        Assert.Null(Find("ScreenOptions"));
        Tap("Button_instructions_back");
        Wait(1);
        Assert.Null(Find("ScreenInstructions"));
        Tap("Button_about");
        Wait(1);
        Assert.Equal(Vector2.zero, Anchored("WindowAbout"));
        Tap("Button_about_back");
        Wait(1);
        Assert.Null(Find("ScreenAbout"));
        Assert.Equal(Vector2.zero, Anchored("WindowOptions"));

        Tap("Button_options_back");
        Wait(0.5f);
        Assert.Null(Find("ScreenOptions"));
        Assert.Equal(Vector2.zero, Anchored("Button_quit"));

        // Once closed, options can be reopened through Button_options with no lock question.
        Tap("Button_options");
        Wait(0.5f);
        Assert.Equal(Vector2.zero, Anchored("WindowOptions"));
        Assert.Null(Find("ScreenMainMenu"));
    }

    [Fact]
    public void Quitting_asks_again_yes_quits_and_no_returns_to_the_menu()
    {
        Wait(0.5f);
        AnswerLock("Button_quit", right: true);
        Wait(1);
        Assert.Equal(Vector2.zero, Anchored("WindowQuit"));
        Tap("Button_no");
        Wait(0.5f);
        Assert.Null(Find("ScreenQuit"));
        Assert.Equal(Vector2.zero, Anchored("Button_quit"));
        // No quits nothing; Yes sets HasQuit and writes "application quit".
        Assert.False(Host.HasQuit);

        AnswerLock("Button_quit", right: true);
        Wait(1);
        Tap("Button_yes");
        Assert.True(Host.HasQuit);
        Assert.Contains("application quit", Said());
    }

    [Fact]
    public void Sound_calls_are_silent_while_sounds_are_off_and_the_music_fades_out_and_back()
    {
        var sound = SoundManagerScript.instance;
        // Sounds are on at start, so one switch turns them off and every sfx call writes nothing.
        sound.switchSounds();
        Said();
        sound.playSfx();
        sound.playSfxWin();
        sound.playSfxBees();
        Assert.DoesNotContain("sound:", Said());

        // The fade-out is below half volume at 0.1 s, silent at 0.3 s, and back at full volume by
        // 2.8 s.
        sound.fadeOut();
        Wait(0.1f);
        Assert.True(sound.music.volume < 0.5f);
        Wait(0.2f);
        Assert.Equal(0f, sound.music.volume);
        Wait(2.5f);
        Assert.Equal(1f, sound.music.volume);
    }
}
