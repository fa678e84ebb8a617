/*
 * Tests of the offline flow: the splash timing, sign-in to home, each home page and back, button
 * press feedback, prop motion and removal, and a whole local match. Each test rebuilds the scene
 * through Game.Start, or through Player.Clear and Load, and then checks the screen as one string
 * in which labels are joined by " | " and buttons appear in brackets. Game.Start steps 2.4 seconds
 * first, which carries the scene past the splash to sign-in.
 */
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public sealed class LocalTests
{
    [Fact]
    public void SplashShowsFor2Point3SecondsThenSignIn()
    {
        Player.Clear();
        Player.Load(typeof(MolookLudoBootstrap).Assembly);
        // A zero-length step runs Start and the first Update without moving the clock, so the
        // splash is read at time zero.
        Player.Step(0f);
        Assert.Equal("MOLOOK LUDO | 3D ROYAL EDITION | Loading royal world...", Game.Screen);
        // After about 2.2 seconds the splash still shows; the next 0.2 seconds cross the
        // 2.3-second mark in the test's name, and sign-in replaces it.
        Game.Run(2.2f);
        Assert.StartsWith("MOLOOK LUDO |", Game.Screen);
        Game.Run(.2f);
        Assert.Equal("ENTER THE KINGDOM | [CONTINUE AS GUEST] | [LOGIN] | [CREATE ACCOUNT] | [GOOGLE] | " +
                     "Login • Create account • Google • Guest", Game.Screen);
    }

    [Fact]
    public void EverySignInChoiceLeadsHome()
    {
        foreach (var choice in new[] { "CONTINUE AS GUEST", "LOGIN", "CREATE ACCOUNT", "GOOGLE" })
        {
            Game.Start();
            Game.Click(choice);
            Assert.Equal("MOLOOK LUDO 3D | ROYAL HOME | [PLAY] | [ONLINE] | [STORE] | [PROFILE] | [SEASON] | [SOCIAL] | " +
                         "[ALERTS] | [SETTINGS]", Game.Screen);
        }
    }

    [Fact]
    public void EachHomeButtonOpensItsPageWithPropsAndBackReturns()
    {
        Game.Start();
        Game.Click("CONTINUE AS GUEST");
        var pages = new[]
        {
            "PLAY", "CHOOSE MODE", "ONLINE", "ONLINE ROYAL HALL", "STORE", "ROYAL STORE", "PROFILE", "ROYAL PROFILE",
            "SEASON", "ROYAL SEASON", "SOCIAL", "ROYAL COMMUNITY", "ALERTS", "NOTIFICATIONS", "SETTINGS", "SETTINGS"
        };
        for (int i = 0; i < pages.Length; i += 2)
        {
            Game.Click(pages[i]);
            Assert.StartsWith(pages[i + 1] + " |", Game.Screen);
            // Find sees only active objects, and GetComponentInChildren checks the object itself
            // before its active children, so each page must build an active props holder with a
            // RoyalIdle3D somewhere under it.
            Assert.NotNull(GameObject.Find("Page 3D Visuals").transform.GetComponentInChildren<RoyalIdle3D>());
            Game.Click("BACK");
            Assert.StartsWith("MOLOOK LUDO 3D | ROYAL HOME |", Game.Screen);
        }
    }

    [Fact]
    public void PressingAButtonShrinksLowersAndDarkensItAndUpOrExitRestores()
    {
        Game.Start();
        var login = GameObject.Find("LOGIN");
        var face = (RectTransform)login.transform;
        var image = login.GetComponent<Image>();
        var feedback = login.GetComponent<RoyalButton3D>();
        Vector3 scale = face.localScale;
        Vector2 spot = face.anchoredPosition;
        Color color = image.color;

        // The handlers are called directly with null event data, so they must not read it. For a
        // scale of 1, pressing gives 0.965, and the y position drops by 5.
        feedback.OnPointerDown(null);
        Assert.Equal(scale * .965f, face.localScale);
        Assert.Equal(spot.y - 5f, face.anchoredPosition.y);
        Assert.Equal(color * .88f, image.color);
        feedback.OnPointerUp(null);
        // The comparison is exact, so release must put back the saved values; dividing by 0.965 or
        // 0.88 could miss by rounding.
        Assert.Equal((scale, spot, color), (face.localScale, face.anchoredPosition, image.color));

        feedback.OnPointerDown(null);
        // Leaving the button without a release must restore it just as a release does.
        feedback.OnPointerExit(null);
        Assert.Equal((scale, spot, color), (face.localScale, face.anchoredPosition, image.color));
    }

    [Fact]
    public void PropsMoveOverTimeAndDestroyedOnesAreDropped()
    {
        Game.Start();
        var props = GameObject.Find("Page 3D Visuals");
        // The private field is read by its name, so renaming it makes GetField return null and the
        // test throw.
        var items = (IList)typeof(Royal3DAnimator).GetField("items", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(props.GetComponent<Royal3DAnimator>());
        var crown = GameObject.Find("3D Crown").transform;
        Vector3 before = crown.localPosition, angles = crown.localEulerAngles;
        Game.Run(.7f);
        Assert.NotEqual(before, crown.localPosition);
        Assert.NotEqual(angles, crown.localEulerAngles);

        int count = items.Count;
        // Destroy takes effect only at the end of a stepped frame, so the count is read after
        // running frames; the animator is expected to drop the entry once the object compares
        // equal to null.
        Object.Destroy(crown.gameObject);
        Game.Run(.1f);
        Assert.Equal(count - 1, items.Count);
    }

    [Fact]
    public void LocalMatchIsPlayedWithDrawCardUntilRoyalVictory()
    {
        Game.Start();
        Game.Click("CONTINUE AS GUEST");
        Game.Click("PLAY");
        Game.Click("LOCAL");
        Assert.Equal("MOLOOK LUDO 3D | PLAYER 1  •  DRAW A CARD | [DRAW CARD]", Game.Screen);
        // Seeds UnityEngine.Random so the run of drawn cards repeats.
        Random.InitState(3);
        Game.Click("DRAW CARD");
        Assert.Matches("PLAYER 1 DREW [1-6]  •  PLAYER 2 TO DRAW", Game.Screen);
        // The cap of 3000 presses turns a match that never ends into a failed match on the next
        // line instead of a hang.
        for (int press = 0; press < 3000 && !Game.Screen.StartsWith("ROYAL VICTORY"); press++) Game.Click("DRAW CARD");
        Assert.Matches("^ROYAL VICTORY \\| PLAYER [1-4] WINS \\| \\[PLAY AGAIN\\] \\| \\[BACK\\]$", Game.Screen);
        Game.Click("PLAY AGAIN");
        Assert.StartsWith("CHOOSE MODE |", Game.Screen);
    }
}
