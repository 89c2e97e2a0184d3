/*
 * Exercises boot against the test server: resolving both endpoint sets, falling back to the
 * alternative host, and showing a retry box when no server answers or maintenance is on. It also
 * covers the message box and progress dialog helpers used for those errors. The constructor starts
 * the server, turns maintenance off and clears both resolved endpoints so each test sees a fresh
 * resolve. Dispose restarts the server and clears maintenance again, because some tests stop the
 * server or turn maintenance on. Boxes are found by type, and their buttons are pressed by sending
 * Call to a MsgBoxItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
    public BootTests()
    {
        TestServer.Start();
        GameServer.CoreScripts.IsMaintenance = false;
        ServerSettings.ResolvedServerEndPoint[0] = ServerSettings.ResolvedServerEndPoint[1] = null;
    }

    public override void Dispose()
    {
        GameServer.CoreScripts.IsMaintenance = false;
        // Restarting undoes a test that stopped the server, so later tests find it up.
        TestServer.Start();
        base.Dispose();
    }

    static UIMsgBox Box()
    {
        return UnityEngine.Object.FindObjectOfType<UIMsgBox>();
    }

    static MsgBoxItem[] Buttons(UIMsgBox box)
    {
        // Passing true includes inactive children, so a hidden button still holds its index.
        return box.GetComponentsInChildren<MsgBoxItem>(true);
    }

    [Fact]
    public void BootResolvesBothServerSetsAndTakesTheServerClock()
    {
        // The clock is zeroed first, so the range check can pass only if boot took the server's
        // time, within five seconds of real UTC.
        DateTimeLib.ServerUnixTime = 0;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => ServerSettings.ResolvedServerEndPoint[1] != null && ServerSettings.ResolvedServerEndPoint[0] != null));
        Assert.Equal("http://gameserver.local", ServerSettings.ResolvedServerEndPoint[0]);
        Assert.Equal("http://gameserver.local", ServerSettings.ResolvedServerEndPoint[1]);
        Assert.InRange(DateTimeLib.ServerUnixTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
        Assert.Null(Box());
    }

    [Fact]
    public void BootFallsBackToTheAlternativeServer()
    {
        // UseServers takes ports for the default and the alternative host. With port 1 the default
        // gets no answer, so the fallback host is resolved.
        Host.UseServers(1, TestServer.Port);
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => ServerSettings.ResolvedServerEndPoint[0] != null));
        Assert.Equal("http://gameserver-fallback.local", ServerSettings.ResolvedServerEndPoint[0]);
    }

    [Fact]
    public void ServerDownShowsRetryAndRetryResolvesOnceItIsBack()
    {
        // With the server stopped, boot shows a box with the unreachable message and Retry as its
        // first button.
        TestServer.Stop();
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => Box() != null));
        var box = Box();
        Assert.Equal(Locale.Strings.serverUnreachable, box.message.text);
        Assert.Equal(Locale.Strings.retry, Buttons(box)[0].label.text);

        TestServer.Start();
        // Retry after the server is back resolves the endpoint and closes the box.
        Buttons(box)[0].SendMessage("Call");
        Assert.True(Host.RunUntil(() => ServerSettings.ResolvedServerEndPoint[0] != null));
        Assert.Null(Box());
    }

    [Fact]
    public void MaintenanceMessageWinsOverTheGenericText()
    {
        GameServer.CoreScripts.IsMaintenance = true;
        GameServer.CoreScripts.MaintenanceMessage = "Back at noon";
        // The alternative host does not answer at all; the maintenance text of the default still shows.
        Host.UseServers(TestServer.Port, 1);
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => Box() != null));
        Assert.Equal("Back at noon", Box().message.text);
        // Maintenance blocks the resolve entirely: nothing resolves until maintenance is cleared
        // and Retry is pressed.
        Assert.Null(ServerSettings.ResolvedServerEndPoint[0]);

        GameServer.CoreScripts.IsMaintenance = false;
        Buttons(Box())[0].SendMessage("Call");
        Assert.True(Host.RunUntil(() => ServerSettings.ResolvedServerEndPoint[0] != null));
    }

    [Fact]
    public void ResolveTriesTheDefaultFirstAndSkipsEmptyCandidates()
    {
        // Both candidates of the second set are empty, so the resolve skips them and leaves entry
        // 1 null, yet it still reports found rather than not found.
        ServerSettings.DefaultServerEndPoint[0] = "http://gameserver.local";
        ServerSettings.AlternativeServerEndPoint[0] = "http://gameserver-fallback.local";
        ServerSettings.DefaultServerEndPoint[1] = ServerSettings.AlternativeServerEndPoint[1] = "";
        string notFound = null;
        bool found = false;
        ServerResolve.Start(() => found = true, (m) => notFound = m);
        Assert.True(Host.RunUntil(() => found));
        Assert.Equal("http://gameserver.local", ServerSettings.ResolvedServerEndPoint[0]);
        Assert.Null(ServerSettings.ResolvedServerEndPoint[1]);
        Assert.Null(notFound);
    }

    [Fact]
    public void MessageBoxesShowTheirLabelsAndRunTheClickedActionOnce()
    {
        Scenes.Boot();
        var ran = new List<string>();
        MsgBox.OKCancel("T", "M", () => ran.Add("ok"), () => ran.Add("cancel"));
        Host.Frames(1);
        var box = Box();
        // OKCancel lays out Cancel first and OK second, so index 1 is OK.
        Assert.Equal(new[] { Locale.Strings.cancel, Locale.Strings.ok }, Buttons(box).Select(b => b.label.text));
        Buttons(box)[1].SendMessage("Call");
        Host.Frames(3);
        // "ok" is a positive label: the box grows before it closes.
        Assert.True(box.transform.localScale.x > 1f);
        // Ten more frames finish the close, and the OK action has run exactly once.
        Host.Frames(10);
        Assert.Null(Box());
        Assert.Equal(new[] { "ok" }, ran);

        // An empty second label hides that button: its object is inactive but still at index 0.
        MsgBox.TwoOptions("T", "M", "Play", "", () => ran.Add("play"), () => ran.Add("hidden"));
        Host.Frames(1);
        box = Box();
        Assert.False(Buttons(box)[0].gameObject.activeSelf);
        Buttons(box)[1].SendMessage("Call");
        Host.Frames(15);
        Assert.Equal(new[] { "ok", "play" }, ran);
    }

    [Fact]
    public void NegativeLabelShrinksTheBoxAndBackPressesTheFirstButton()
    {
        Scenes.Boot();
        var ran = new List<string>();
        MsgBox.RetryCancel("T", "M", () => ran.Add("retry"), () => ran.Add("cancel"));
        Host.Frames(1);
        var box = Box();
        // Back presses the first button, here Cancel. It is a negative label, so the box shrinks
        // before closing.
        HardwareBack.Press();
        Host.Frames(3);
        Assert.True(box.transform.localScale.x < 1f);
        Host.Frames(10);
        Assert.Equal(new[] { "cancel" }, ran);

        MsgBox.OK("T", "one", () => ran.Add("one"));
        MsgBox.YesNo("T", "two", () => ran.Add("yes"), () => ran.Add("no"));
        Host.Frames(1);
        // TryCloseAll closes both stacked boxes within a frame. It runs the OK box's action and
        // the YesNo box's No action, never Yes.
        UIMsgBox.TryCloseAll();
        Host.Frames(1);
        Assert.Null(Box());
        Assert.Equal(new[] { "cancel", "one", "no" }, ran);
    }

    [Fact]
    public void MismatchedArraysShowNothingAndRunNothing()
    {
        Scenes.Boot();
        bool ran = false;
        // Two labels with one action is a mismatch, so no box appears and the single action never
        // runs.
        MsgBox.Show("T", "M", new[] { "a", "b" }, new Action[] { () => ran = true });
        Host.Frames(2);
        Assert.Null(Box());
        Assert.False(ran);
    }

    [Fact]
    public void ActivityViewShowsOneDialogAtATime()
    {
        var shown = new List<string>();
        // ActivityView reports only through log messages, so the test captures lines starting with
        // Progress dialog. The handler is removed in finally so it cannot catch other tests' logs.
        Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Progress dialog")) shown.Add(text); };
        Application.logMessageReceived += log;
        try
        {
            ActivityView.Show("");
            ActivityView.Show("Other");
            ActivityView.Hide();
            ActivityView.Hide();
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        // An empty text falls back to the default wait message. A second Show while one is open,
        // and a second Hide, each log nothing.
        Assert.Equal(new[] { "Progress dialog: Please Wait - Loading...", "Progress dialog hidden" }, shown);
    }
}
