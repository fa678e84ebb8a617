// Plays the Unity player's part, which can't be had here: it loads the scene through the engine
// stand-in, runs frames in real time, prints the screen's texts whenever they change (buttons in
// [brackets], the input box as <placeholder: text>) and reads typed commands, one a line:
//   click LABEL    tap the button showing LABEL
//   type TEXT      type TEXT into the input box
//   wait SECONDS   let the game run before the next command
// It ends at end of input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Player.Load(typeof(MolookLudoBootstrap).Assembly);
        var clock = Stopwatch.StartNew();
        double last = 0, resume = 0;
        string shown = "", missing = "";
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Player.Step((float)(now - last));
            last = now;
            var screen = Screen();
            if (screen != shown) Console.WriteLine(shown = screen);
            if (now < resume)
            {
                Thread.Sleep(15);
                continue;
            }
            // One command a frame, so each one meets the page the last one left.
            if (!lines.TryTake(out var command, 15))
            {
                if (lines.IsCompleted) return;
                continue;
            }
            var words = command.Trim().Split(' ', 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            if (words[0] == "wait") resume = now + double.Parse(arg, CultureInfo.InvariantCulture);
            else if (words[0] == "click" ? Click(arg) : words[0] == "type" && Type(arg)) missing = "";
            // Said once, so presses past the end of a match don't flood the screen.
            else if (command != missing) Console.Error.WriteLine("cannot " + (missing = command));
        }
    }

    /// <summary>
    /// The texts of the page's widgets, in the order they were built, on one line.
    /// </summary>
    public static string Screen()
    {
        var parts = new List<string>();
        foreach (var widget in Widgets())
        {
            var input = widget.GetComponent<InputField>();
            var button = widget.GetComponent<Button>();
            var text = widget.GetComponent<Text>();
            if (input != null) parts.Add("<" + ((Text)input.placeholder).text + ": " + input.text + ">");
            else if (button != null) parts.Add("[" + button.GetComponentInChildren<Text>().text + "]");
            else if (text != null) parts.Add(text.text.Replace("\n", " / "));
        }
        return string.Join(" | ", parts);
    }

    public static bool Click(string label)
    {
        var button = Widgets().Select(w => w.GetComponent<Button>())
            .FirstOrDefault(b => b != null && b.GetComponentInChildren<Text>().text == label);
        if (button != null) Player.Click(button.gameObject);
        return button != null;
    }

    public static bool Type(string text)
    {
        var input = Widgets().Select(w => w.GetComponent<InputField>()).FirstOrDefault(i => i != null);
        if (input != null) input.text = text;
        return input != null;
    }

    private static IEnumerable<UnityEngine.Transform> Widgets()
    {
        var canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        if (canvas == null) yield break;
        foreach (UnityEngine.Transform widget in canvas.transform)
            if (widget.gameObject.activeInHierarchy) yield return widget;
    }
}
