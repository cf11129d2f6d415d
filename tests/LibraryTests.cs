/*
 * Tests game helpers and scene effects on an engine host that runs frames only when asked. Get
 * finds a component by the end of its hierarchy path. Track samples a value frame by frame. Make
 * builds a component inside a scene bracket so its fields are set before it wakes. Scene tests
 * start a host with TestGame.NewHost, send it text commands such as "click", "wait" and "screen",
 * and assert on the text they return. Tests that share EngineHost state either restore it
 * (DataPath) or call Reset first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The helpers that other code calls, the UI effects in the game scene and the project's test scenes.
/// </summary>
public class LibraryTests
{
    // The component on the object whose path ends so, active or not.
    static T Get<T>(string path) where T : Component
    {
        // AllGameObjects includes inactive objects, so hidden screens and rows can be found too.
        // When several objects match the path, the first one in this order that carries T is
        // returned.
        foreach (GameObject go in EngineHost.AllGameObjects)
        {
            string full = go.name;
            // Walks up the parents to the root, so an object "Chapter2" under "Tutorial" under
            // "Canvas" gets the full path "Canvas/Tutorial/Chapter2".
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                full = t.name + "/" + full;
            // Putting "/" before both sides makes the suffix match only at a name boundary.
            // "Tutorial/Chapter2" matches "/Canvas/Tutorial/Chapter2", but "Close" does not match
            // "/Canvas/MusicClose". Objects without T are skipped, so the path only has to be
            // unique among objects that carry T.
            if (("/" + full).EndsWith("/" + path) && go.GetComponent<T>() != null)
                return go.GetComponent<T>();
        }
        // No match throws instead of returning null, so the failing test names the type and path
        // it looked for.
        throw new Exception("no " + typeof(T).Name + " at " + path);
    }

    // Runs frames for that long and gives the value after each.
    static List<float> Track(float seconds, Func<float> value)
    {
        List<float> values = new List<float>();
        // Time is counted in FrameTime steps, so there are about seconds / FrameTime samples. At a
        // frame time of 1/60, for example, 2 seconds gives about 120 samples; float rounding of t
        // can add one more.
        for (float t = 0f; t < seconds; t += EngineHost.FrameTime)
        {
            // The value is read after each frame, so the first sample already shows one frame of
            // progress and the last one is the state at the end of the span.
            EngineHost.Frame(EngineHost.FrameTime);
            values.Add(value());
        }
        return values;
    }

    /// <summary>
    /// anchoredPosition is the offset from the UI anchors, which the slide tests expect to be 0 at
    /// rest.
    /// </summary>
    static float X(string path) { return Get<RectTransform>(path).anchoredPosition.x; }

    /// <summary>
    /// Reads only x of the local scale; the pulse and bounce effects here are checked through that
    /// one axis.
    /// </summary>
    static float Scale(string path) { return Get<Transform>(path).localScale.x; }

    [Fact]
    public void XmlFileReaderReadsResourceFilesAndTextAssets()
    {
        TestGame.NewHost("TestScene");
        // Saved so that the finally block can point later tests back at the real data folder.
        string dataPath = EngineHost.DataPath;
        // A random folder name keeps repeated or parallel runs from sharing files.
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(folder, "Resources"));
        // The document covers an attribute, an entity-escaped text node and an empty element.
        // Together they test "@" attribute access, "_text" content and a node without text.
        File.WriteAllText(Path.Combine(folder, "Resources", "Cards.xml"),
            "<?xml version=\"1.0\"?><Cards count=\"2\"><Card id=\"a\">one &amp; two</Card><Card id=\"b\"/></Cards>");
        try
        {
            // With DataPath pointing at the temp folder, GetXMLFromFile("Cards") finds
            // Resources/Cards.xml. The name is given without its extension.
            EngineHost.DataPath = folder;
            XMLFileReader reader = new GameObject("Reader").AddComponent<XMLFileReader>();

            // Each element name maps to an XMLNodeList of the nodes with that name, so the root
            // node is reached as ["Cards"][0]. Children are reached the same way from there.
            XMLNode cards = (XMLNode)((XMLNodeList)reader.GetXMLFromFile("Cards")["Cards"])[0];
            XMLNodeList cardList = (XMLNodeList)cards["Card"];
            Assert.Equal("2", cards["@count"]);
            Assert.Equal(2, cardList.Count);
            // The text comes back with "&amp;" decoded.
            Assert.Equal("one & two", ((XMLNode)cardList[0])["_text"]);
            Assert.Equal("b", ((XMLNode)cardList[1])["@id"]);

            XMLNode asset = reader.GetXMLFromTextAsset(new TextAsset("<Level name=\"x\"> 7 </Level>"));
            // The text asset holds " 7 ", and the read "_text" is "7", so the text is trimmed.
            Assert.Equal("7", ((XMLNode)((XMLNodeList)asset["Level"])[0])["_text"]);

            // A missing file returns an empty result and logs a warning; it does not throw.
            Assert.Empty(reader.GetXMLFromFile("Missing"));
            Assert.Contains("warning, asset not found: Missing", EngineHost.LogLines);
        }
        finally
        {
            EngineHost.DataPath = dataPath;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Rc4EncryptsAndDecryptsStringsAndBytes()
    {
        // The cipher's published test vector: key "Key", text "Plaintext".
        byte[] cipher = RC4.Encrypt(Encoding.ASCII.GetBytes("Key"), Encoding.ASCII.GetBytes("Plaintext"));
        Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(cipher));
        Assert.Equal("Plaintext", Encoding.ASCII.GetString(RC4.Decrypt(Encoding.ASCII.GetBytes("Key"), cipher)));
        Assert.Equal(Convert.ToBase64String(cipher), RC4.Encrypt("Key", "Plaintext"));
        // A round trip of non-ASCII text shows that the string overloads keep Unicode text intact
        // through Encrypt and Decrypt.
        Assert.Equal("Grüße, 世界", RC4.Decrypt("secret", RC4.Encrypt("secret", "Grüße, 世界")));
    }

    [Fact]
    public void Rc4NeedsAKey()
    {
        // An empty key is not accepted. Both the string and the byte overload throw
        // DivideByZeroException, and the test pins that exact exception.
        Assert.Throws<DivideByZeroException>(() => RC4.Encrypt("", "text"));
        Assert.Throws<DivideByZeroException>(() => RC4.Decrypt(new byte[0], new byte[] { 1 }));
    }

    [Fact]
    public void MenuEffectsRunInTheGameScene()
    {
        // Without a scene name, NewHost loads the game scene, which the menu effects below run in.
        Host host = TestGame.NewHost();
        ScreenOverlay splash = Get<ScreenOverlay>("StartScreen");
        Assert.True(splash.IsVisible());
        // "wait 1" lets the start screen fade out before its visibility is checked.
        TestGame.Run(host, "click TapToStart", "wait 1");
        Assert.False(splash.IsVisible());

        // Tutorial chapters slide in from the right.
        Assert.Equal(0f, X("Tutorial/Chapter1"));
        host.Execute("click Next");
        // Just after the click, the next chapter sits more than 100 units to the right. The check
        // after 0.5 seconds shows it has fully arrived at 0 by then.
        Assert.True(X("Tutorial/Chapter2") > 100f);
        host.Execute("wait 0.5");
        Assert.Equal(0f, X("Tutorial/Chapter2"));

        // A pressed button shrinks and comes back.
        TestGame.Run(host, "click Tutorial/Close", "wait 1", "click MusicToggle");
        // The button is smaller right after the press; 0.5 seconds later it is back to 1 within
        // three decimals, since a tween can end a little off the exact float.
        Assert.True(Scale("MainMenu/MusicToggle") < 1f);
        host.Execute("wait 0.5");
        Assert.Equal(1f, Scale("MainMenu/MusicToggle"), 3);

        // The options' radio groups: one selection per group, told to the main menu.
        TestGame.Run(host, "click Options", "wait 1", "click MusicOff");
        // The selection shows through sprite names: only the clicked radio shows "radio_on". The
        // choice is also written to GameState.MenuMusicEnabled, where the main menu reads it.
        Assert.Equal("radio_on", Get<Image>("Music/MusicOff").sprite.name);
        Assert.Equal("radio_off", Get<Image>("Music/MusicOn").sprite.name);
        Assert.False(GameState.MenuMusicEnabled);
        host.Execute("click MusicOn");
        Assert.Equal("radio_off", Get<Image>("Music/MusicOff").sprite.name);
        Assert.True(GameState.MenuMusicEnabled);

        // The achievement list slides in from the left.
        TestGame.Run(host, "click ReturnButton", "wait 1", "click Achievements");
        // Two seconds of samples must include one left of -100, showing the list starts off-screen
        // to the left, and the last sample must be exactly 0.
        List<float> xs = Track(2f, () => X("AchievementsMenu/List"));
        Assert.Contains(xs, x => x < -100f);
        Assert.Equal(0f, xs[xs.Count - 1]);

        // The level list: stacked, swaying rows; the rows out of view are hidden; the open level pulses.
        TestGame.Run(host, "click ReturnButton", "wait 1", "click PlaySolo", "wait 1");
        RectTransform first = Get<RectTransform>("Button Level: 0"), second = Get<RectTransform>("Button Level: 1");
        // Rows are stacked 60 units apart vertically, and their x positions differ because of the
        // sway.
        Assert.Equal(-60f, second.anchoredPosition.y - first.anchoredPosition.y, 3);
        Assert.NotEqual(first.anchoredPosition.x, second.anchoredPosition.x);
        Assert.True(Get<PulseButtonAnimation>("Button Level: 0").IsPulsing);
        // Synchronized buttons take the master's scale; one that stops goes back to its own.
        PulseButtonAnimation master = Get<PulseButtonAnimation>("Button Level: 0"), follower = Get<PulseButtonAnimation>("Button Level: 1");
        // Both buttons are synchronized, and the master pulses for 0.4 seconds first. The
        // follower, started afterwards, then carries exactly the master's scale, which is above 1.
        master.Synchronized = follower.Synchronized = true;
        host.Execute("wait 0.4");
        follower.Pulse(true);
        host.Execute("wait 0.1");
        Assert.Equal(master.transform.localScale.x, Scale("Button Level: 1"));
        Assert.True(Scale("Button Level: 1") > 1f);
        // Once stopped, a synchronized button returns to scale 1 instead of following the master.
        follower.Pulse(false);
        host.Execute("wait 0.1");
        Assert.Equal(1f, Scale("Button Level: 1"));
        // The master is unsynchronized again before the scroll and camera checks.
        master.Synchronized = false;
        // "screen" lists visible buttons in brackets, so row 11 is shown while the list is at
        // rest.
        Assert.Contains("[Button Level: 11]", host.Execute("screen"));
        // Scrolling the content 5000 units up moves row 0 out of view. It disappears from the
        // screen output after a frame, and the content is moved back so the level can be clicked.
        Get<RectTransform>("LevelList/Content").anchoredPosition = new Vector2(0f, 5000f);
        Assert.DoesNotContain("[Button Level: 0]", TestGame.Run(host, "wait 0.1", "screen"));
        Get<RectTransform>("LevelList/Content").anchoredPosition = Vector2.zero;

        // Playing zooms the camera in from a little farther out.
        float size = Camera.main.orthographicSize;
        TestGame.Run(host, "wait 0.1", "click Button Level: 0");
        List<float> sizes = Track(3f, () => Camera.main.orthographicSize);
        // At least one sample is more than 5% above the resting size, and the last sample equals
        // it within three decimals. So the camera starts farther out and zooms in.
        Assert.Contains(sizes, z => z > size * 1.05f);
        Assert.Equal(size, sizes[sizes.Count - 1], 3);
        // Zoomed in already, a further zoom-in leaves the camera as it is.
        CamControl.ZoomAnimation(true, 0f);
        Assert.All(Track(1f, () => Camera.main.orthographicSize), z => Assert.Equal(size, z, 3));
    }

    [Fact]
    public void ResultPopupAndMatchEffectsRunInTheGameScene()
    {
        Host host = TestGame.NewHost();
        // Passes the start screen and the tutorial, then opens the level list where "Button Level:
        // 0" exists.
        TestGame.Run(host, "click TapToStart", "wait 1", "click Close", "wait 1", "click PlaySolo", "wait 1");

        // The solo result as the play screen shows it: the time counts up, then the gems grow.
        GameLevelButton level = Get<GameLevelButton>("Button Level: 0");
        // Gives the level's puzzle a completion time of 20, which the result screen shows as
        // "20.0".
        GameScene.SetField(level.PuzzleRef, "<CompletionTime>k__BackingField", 20f);
        // Stage 2 shows two gems: Gem2 grows from 0 to 1, and Gem3 stays inactive.
        level.SetCompletionStage(2);
        Get<SoloResultScreenManager>("SoloResult").EnableScreen(true, level);
        // Four seconds covers the time count-up and the gem growth. A sample of exactly 0 shows
        // that Gem2 waits at zero scale before it grows.
        List<float> gem = Track(4f, () => Scale("Won/Gem2"));
        Assert.Contains(0f, gem);
        Assert.Equal(1f, gem[gem.Count - 1], 3);
        Assert.Contains("Time: \"20.0\"", host.Execute("screen"));
        Assert.False(Get<Transform>("Won/Gem3").gameObject.activeSelf);

        // The achievement popup comes down and goes up again by itself.
        Get<PopupAnimation>("AchievementPopup").Show();
        // The popup is on screen after 1 second and gone 3 seconds later, with no input in
        // between.
        Assert.Contains("popup:", TestGame.Run(host, "wait 1", "screen"));
        Assert.DoesNotContain("popup:", TestGame.Run(host, "wait 3", "screen"));

        // A match row as the match list fills it: the gem grows and spins, the waiting side pulses.
        Get<MatchManager>("Round1").UpdateStatus(10, 0, MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse, 0, true);
        Get<MultiplayerMatchManager>("MultiplayerMatch").gameObject.SetActive(true);
        host.Execute("wait 0.45");
        // At 0.45 seconds the status gem is above 1.1 scale; one second later it has settled back
        // to 1.
        Assert.True(Scale("Round1/PlayerStatusGem") > 1.1f);
        Assert.True(Get<PulseButtonAnimation>("Round1/OpponentNotification").IsPulsing);
        host.Execute("wait 1");
        Assert.Equal(1f, Scale("Round1/PlayerStatusGem"), 3);

        // The touch mark pops up and hides.
        Image mark = Get<Image>("TouchVisual/TouchMark");
        // The mark starts disabled. Animate shows it within 0.1 seconds and hides it again by 0.4
        // seconds.
        Assert.False(mark.enabled);
        Get<TouchVisualAnimator>("TouchVisual").Animate(Vector3.zero, new Sprite());
        host.Execute("wait 0.1");
        Assert.True(mark.enabled);
        host.Execute("wait 0.3");
        Assert.False(mark.enabled);

        // A time attack text bounces when the score changes.
        TestGame.Run(host, "click ReturnButton", "wait 1", "click ReturnButton", "wait 1", "click TimeAttack", "wait 1");
        Get<SimpleButtonAnimation>("PlayUI/Score").StartButtonAnimation();
        host.Execute("wait 0.1");
        // The score text has grown past 1.05 at 0.1 seconds and is back to 1 by 0.6 seconds.
        Assert.True(Scale("PlayUI/Score") > 1.05f);
        host.Execute("wait 0.5");
        Assert.Equal(1f, Scale("PlayUI/Score"), 3);
    }

    [Fact]
    public void TestScenesRunTheirScripts()
    {
        Host host = TestGame.NewHost("nettest");
        // The net test scene shows a "HASH:" label followed by at least 40 Base64 characters and
        // optional padding.
        Assert.Matches("gui: HASH:\n[A-Za-z0-9+/]{40,}=*\n", host.Execute("screen"));

        // Basics: each cube goes 2 left and 2 up in a second, and back in the next.
        host.LoadScene("basics");
        host.Execute("wait 0.95");
        // The moves are relative. Each cube starts where it is seen after the return at 1.95
        // seconds, CubeA at -2,0 and CubeB at 2,0, and each moves by -2,+2.
        Assert.Contains("CubeA: position -4.00 2.00 0.00", host.Execute("screen"));
        Assert.Contains("CubeB: position 0.00 2.00 0.00", host.Execute("screen"));
        host.Execute("wait 1");
        Assert.Contains("CubeA: position -2.00 0.00 0.00", host.Execute("screen"));
        Assert.Contains("CubeB: position 2.00 0.00 0.00", host.Execute("screen"));

        // Sequences: up and turned in the first second, flattened in the next, 4 right over both; then back.
        host.LoadScene("sequences");
        host.Execute("wait 1.95");
        // After 1.95 seconds the cube is at 4,2, turned 135 degrees about y and flattened to 0.2.
        // Two seconds later it is back at the origin with no rotation and unit scale.
        Assert.Contains("Cube: position 4.00 2.00 0.00, rotation 0 135 0, scale 1.00 0.20 1.00", host.Execute("screen"));
        host.Execute("wait 2");
        Assert.Contains("Cube: position 0.00 0.00 0.00, rotation 0 0 0, scale 1.00 1.00 1.00", host.Execute("screen"));

        host.LoadScene("test");
        // The counter is read first, so the check is relative to any requests made earlier in the
        // same process.
        int asked = AppraterScript.RaterPopupRequests;
        Assert.Contains("gui: ShowPopup", host.Execute("screen"));
        host.Execute("click ShowPopup");
        Assert.Equal(asked + 1, AppraterScript.RaterPopupRequests);
        Assert.Equal("YOUR_APP_ID", AppraterScript.SharedController().AppId);

        host.LoadScene("test2");
        // test2 prints nothing for the first 1.9 seconds, then loads TestScene within the next
        // 0.2. Its own "Test2" object is gone after the load.
        Assert.Equal("", host.Execute("wait 1.9"));
        Assert.Contains("loaded scene TestScene", host.Execute("wait 0.2"));
        Assert.Equal("TestScene", EngineHost.LastLoadedLevel);
        Assert.Null(GameObject.Find("Test2"));
    }

    // A component made as a scene holds it: its fields set before it wakes.
    static T Make<T>(Action<T> setup) where T : Component
    {
        // Components added between BeginScene and EndScene wake only after setup has run. This
        // lets setup assign the fields that Awake and Start read.
        EngineHost.BeginScene();
        T component = new GameObject(typeof(T).Name).AddComponent<T>();
        setup(component);
        EngineHost.EndScene();
        return component;
    }

    [Fact]
    public void XmlNodeListPopsTheLastPushedFirst()
    {
        // Push and Pop work last-in first-out. Popping an empty list throws
        // ArgumentOutOfRangeException.
        XMLNodeList stack = new XMLNodeList();
        XMLNode a = new XMLNode(), b = new XMLNode();
        stack.Push(a);
        stack.Push(b);
        Assert.Same(b, stack.Pop());
        stack.Push(b);
        Assert.Same(b, stack.Pop());
        Assert.Same(a, stack.Pop());
        Assert.Throws<ArgumentOutOfRangeException>(() => stack.Pop());
    }

    [Fact]
    public void ProfileImageSelectorWrapsAroundBothWays()
    {
        // Reset clears objects and logs left over from earlier tests before the selector is built.
        EngineHost.Reset();
        Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite() };
        ProfileImageSelector selector = Make<ProfileImageSelector>(s =>
        {
            s.ProfileSprites = sprites;
            s.ProfileImage = new GameObject("Image").AddComponent<Image>();
        });
        // After waking, the selector shows sprite 0.
        Assert.Same(sprites[0], selector.ProfileImage.sprite);
        // Going back from 0 wraps to the last index, 2, which is the count of 3 minus 1. Going
        // forward from 2 wraps to 0.
        selector.OnNavArrorClicked(false);
        Assert.Equal(2, selector.ProfileImageId);
        Assert.Same(sprites[2], selector.ProfileImage.sprite);
        selector.OnNavArrorClicked(true);
        Assert.Equal(0, selector.ProfileImageId);

        // An id out of range hides the image and keeps the id.
        selector.SetImage(3);
        Assert.False(selector.ProfileImage.gameObject.activeSelf);
        Assert.Equal(0, selector.ProfileImageId);
        // A valid index shows the image object again and displays that sprite.
        selector.SetImage(1);
        Assert.True(selector.ProfileImage.gameObject.activeSelf);
        Assert.Same(sprites[1], selector.ProfileImage.sprite);
    }

    /// <summary>
    /// Records each clicked id followed by a space, so the order of the reports can be compared as
    /// one string.
    /// </summary>
    class ClickRecorder : IClickReciever
    {
        public string ids = "";
        public override void OnClick(string _id) { ids += _id + " "; }
    }

    [Fact]
    public void RadioButtonGroupSelectsOneButton()
    {
        EngineHost.Reset();
        Sprite normal = new Sprite(), selected = new Sprite();
        // The group id "level" is joined with a button's index in each report, so index 2 reports
        // "level2".
        RadionButtonGroup group = Make<RadionButtonGroup>(g => g.id = "level");
        group.clickReciever = new GameObject("Receiver").AddComponent<ClickRecorder>();
        // Before its buttons have started the group knows none of them.
        group.OnClick(group.gameObject);

        RadioButton[] buttons = new RadioButton[3];
        // Indices run from 1 to 3. The lambda reads i, but Make runs setup right away, so each
        // button gets the value of i at that point.
        for (int i = 0; i < 3; i++)
            buttons[i] = Make<RadioButton>(b =>
            {
                b.gameObject.AddComponent<Image>().sprite = normal;
                b.index = i + 1;
                b.group = group;
                b.spriteSelected = selected;
            });
        // A frame lets the buttons start and register with the group; clicks before that find no
        // button.
        EngineHost.Frame(0.1f);

        // Buttons 1 and 2 have indices 2 and 3, so the receiver gets "level2" and then "level3".
        // Only the button clicked last keeps the selected sprite.
        group.OnClick(buttons[1].gameObject);
        group.OnClick(buttons[2].gameObject);
        Assert.Equal("level2 level3 ", ((ClickRecorder)group.clickReciever).ids);
        Assert.Equal(new[] { normal, normal, selected }, Array.ConvertAll(buttons, b => b.GetComponent<Image>().sprite));

        // A click on no button of the group clears the selection and tells no one.
        group.OnClick(group.gameObject);
        Assert.Equal(new[] { normal, normal, normal }, Array.ConvertAll(buttons, b => b.GetComponent<Image>().sprite));
        Assert.Equal("level2 level3 ", ((ClickRecorder)group.clickReciever).ids);
        // The click on no button is logged as "undef".
        Assert.Contains("RadionButtonGroup level clicked undef", EngineHost.LogLines);
    }

    [Fact]
    public void TileFilterButtonCyclesOffIncludeExclude()
    {
        EngineHost.Reset();
        // The filter's image sits on its own object, so its color changes can be read back from
        // filter.bImage.
        TileFilterButton filter = Make<TileFilterButton>(f => f.bImage = f.gameObject.AddComponent<Image>());
        Assert.Equal(TileFilterButton.TileFilterState.off, filter.state);
        Assert.Equal(Color.white, filter.bImage.color);
        // Each click moves one step through off (white), include (green), exclude (red) and back
        // to off.
        filter.OnClicked();
        Assert.Equal(TileFilterButton.TileFilterState.include, filter.state);
        Assert.Equal(Color.green, filter.bImage.color);
        filter.OnClicked();
        Assert.Equal(TileFilterButton.TileFilterState.exclude, filter.state);
        Assert.Equal(Color.red, filter.bImage.color);
        filter.OnClicked();
        Assert.Equal(TileFilterButton.TileFilterState.off, filter.state);
        // This click leaves the filter on include, so Reset is tested from a state other than off.
        filter.OnClicked();
        filter.Reset();
        Assert.Equal(TileFilterButton.TileFilterState.off, filter.state);
        Assert.Equal(Color.white, filter.bImage.color);
    }

    [Fact]
    public void ToolFunctionsRectangleAndRayHelpers()
    {
        Rect merged = new Rect(0f, 0f, 2f, 2f);
        // The union of (0,0,2,2) and (1,-1,3,1) is taken from the extremes: xmin 0, ymin -1, xmax
        // max(2,4) = 4 and ymax max(2,0) = 2. That gives width 4 and height 3.
        ToolFunctions.MergeRect(ref merged, new Rect(1f, -1f, 3f, 1f));
        Assert.Equal(new Rect(0f, -1f, 4f, 3f), merged);

        // Rects that only touch intersect; a rect is inside one as large as itself.
        Assert.True(ToolFunctions.Intersects(new Rect(0f, 0f, 1f, 1f), new Rect(1f, 0f, 1f, 1f)));
        // Edges count as shared: rects that touch at x = 1 intersect, but a gap of 0.1 does not.
        Assert.False(ToolFunctions.Intersects(new Rect(0f, 0f, 1f, 1f), new Rect(1.1f, 0f, 1f, 1f)));
        Assert.True(ToolFunctions.Contains(new Rect(1f, 1f, 1f, 1f), new Rect(0f, 0f, 2f, 2f)));
        Assert.True(ToolFunctions.Contains(merged, merged));
        Assert.False(ToolFunctions.Contains(new Rect(1f, 1f, 2f, 1f), new Rect(0f, 0f, 2f, 2f)));

        float distance;
        // A ray from z = -5 along +z meets the unit sphere at z = -1, so the distance is 4.
        Assert.True(ToolFunctions.RaySphereIntersection(new Ray(new Vector3(0f, 0f, -5f), Vector3.forward), Vector3.zero, 1f, out distance));
        Assert.Equal(4f, distance, 4);
        // From inside the sphere the distance is 0; pointing away or passing by there is no hit.
        Assert.True(ToolFunctions.RaySphereIntersection(new Ray(Vector3.zero, Vector3.forward), Vector3.zero, 1f, out distance));
        Assert.Equal(0f, distance);
        Assert.False(ToolFunctions.RaySphereIntersection(new Ray(new Vector3(0f, 0f, -5f), -Vector3.forward), Vector3.zero, 1f, out distance));
        Assert.Equal(-1f, distance);
        Assert.False(ToolFunctions.RaySphereIntersection(new Ray(new Vector3(0f, 2f, -5f), Vector3.forward), Vector3.zero, 1f, out distance));
    }
}
