/*
 * Runs the app headless from a console. Main registers the scene builders and starts SDInitial. It
 * then hands standard input to a background thread, which queues each line and queues quit when
 * input ends. Each pass of the main loop takes at most one queued command, echoes and executes it,
 * and then steps one frame, paced by Frame to about 60 a second. Execute passes page actions to
 * UniWebViewHost and device events to VuforiaHost, and reports the events that had no effect. The
 * screen command prints the scene and state, then walks each root's active hierarchy.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The host: builds the scenes, starts the app, runs ~60 frames a second and executes the person's
/// commands (standard input, one a line) between frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// BlockingCollection lets the reader thread add lines while the main loop takes them.
    /// </summary>
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Target clock time, in milliseconds, at which the current frame should end; Frame advances
    /// it.
    /// </summary>
    static double next;
    /// <summary>
    /// Clock time in seconds before which no command is taken; set by wait, while frames keep
    /// running.
    /// </summary>
    static double waitUntil;

    public static void Main()
    {
        Scenes.Register();
        Host.Start("SDInitial");
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();
        while (true)
        {
            string line;
            // The wait check comes first, so a pending command stays queued rather than being
            // taken early; blank lines are taken and dropped without output.
            if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out line) && (line = line.Trim()).Length > 0)
            {
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    // Quit gives the app one more second of frames before Main returns.
                    Run(1);
                    return;
                }
                // A failing command, such as one with a missing or unparsable argument, is printed
                // and the loop goes on.
                try { Execute(line); }
                catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
            }
            Frame();
        }
    }

    static void Frame()
    {
        Host.Step();
        // The deadline moves on by 16.67 ms but never trails the clock by more than 50 ms. With
        // next at 1000 and the clock at 1200, next becomes max(1016.67, 1150) = 1150. So after a
        // stall only about three frames run back to back before sleeping resumes.
        next = Math.Max(next + 1000.0 / 60, clock.Elapsed.TotalMilliseconds - 50);
        int ahead = (int)(next - clock.Elapsed.TotalMilliseconds);
        if (ahead > 0) Thread.Sleep(ahead);
    }

    static void Run(double seconds)
    {
        // Steps frames without taking commands until the given seconds pass.
        double end = clock.Elapsed.TotalSeconds + seconds;
        while (clock.Elapsed.TotalSeconds < end) Frame();
    }

    static void Execute(string line)
    {
        // Splits off the first word. arg is null when the line has no space; commands that use it
        // then throw, and Main prints the failure.
        string[] w = line.Split(new[] { ' ' }, 2);
        string arg = w.Length > 1 ? w[1].Trim() : null;
        // Lines that look like JSON or a uniwebview URL go whole to the page host before the first
        // word is looked at.
        if (line.StartsWith("{") || line.StartsWith("[") || line.StartsWith("uniwebview://"))
        {
            if (!UniWebViewHost.Input(line)) Console.WriteLine("not a page action: " + line);
            return;
        }
        switch (w[0])
        {
            case "click":
                if (!Host.Click(arg)) Console.WriteLine("nothing to click named " + arg);
                break;
            case "type":
                // The first word names the field's object and the rest, spaces included, becomes
                // its text; with no rest the text is set empty.
                string[] t = arg.Split(new[] { ' ' }, 2);
                GameObject field = GameObject.Find(t[0]);
                if (field == null || field.GetComponent<InputField>() == null) Console.WriteLine("no input field named " + t[0]);
                else field.GetComponent<InputField>().text = t.Length > 1 ? t[1] : "";
                break;
            case "quality": Report(VuforiaHost.FrameQuality(int.Parse(arg))); break;
            case "found": Report(VuforiaHost.Found(arg)); break;
            case "lost": Report(VuforiaHost.Lost(arg)); break;
            case "cloud":
                // At most three parts: the third keeps any spaces and defaults to an empty string.
                string[] c = arg.Split(new[] { ' ' }, 3);
                Report(VuforiaHost.CloudMatch(c[0], c[1], c.Length > 2 ? c[2] : ""));
                break;
            case "link": NativeBridge.OpenLink(arg); break;
            case "pause": Host.Pause(true); break;
            case "resume": Host.Pause(false); break;
            case "screen": PrintScreen(); break;
            // Parsed with the invariant culture, so a dot is the decimal point; the wait counts
            // from now.
            case "wait": waitUntil = clock.Elapsed.TotalSeconds + double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    // A device event that could not happen (camera off, no such trackable, no recognition running).
    static void Report(bool done)
    {
        // Describe's lines are joined with "; " so the report stays on one line.
        if (!done) Console.WriteLine("no effect: " + VuforiaHost.Describe().Replace("\n", "; "));
    }

    static void PrintScreen()
    {
        AppStateMachine app = UnityEngine.Object.FindObjectOfType<AppStateMachine>();
        // Prints "-" when there is no AppStateMachine or it has no state yet.
        Console.WriteLine("scene " + Application.loadedLevelName + ", state " + (app == null || app.CurrentState == null ? "-" : app.CurrentState.ToString()));
        UniWebView web = UnityEngine.Object.FindObjectOfType<UniWebView>();
        if (web != null) Console.WriteLine("web view " + (UniWebViewHost.IsShown(web) ? "shown " : "hidden ") + web.url);
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            // Only roots start a walk; Print descends into children itself.
            if (go.transform.parent == null) Print(go.transform, go.name);
        }
    }

    // The sample textures are solid colours: the first pixel names one.
    static string Pixel(Texture2D t)
    {
        if (t == null) return "none";
        // The Color from GetPixels converts to bytes: a solid red texture gives 1.0 → 255 and
        // prints #ff0000.
        Color32 c = t.GetPixels()[0];
        return "#" + c.r.ToString("x2") + c.g.ToString("x2") + c.b.ToString("x2");
    }

    static void Print(Transform t, string path)
    {
        StringBuilder sb = new StringBuilder("  " + path);
        Text text = t.GetComponent<Text>();
        if (text != null) sb.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            Sprite s = image.sprite;
            // Prefers the sprite's name, then its texture's name, then the texture size such as
            // 1x1; prints "?" when the sprite has no texture.
            sb.Append(" sprite=" + (s.name != "" ? s.name : s.texture == null ? "?" : s.texture.name != "" ? s.texture.name : s.texture.width + "x" + s.texture.height));
        }
        Button button = t.GetComponent<Button>();
        // Marked off when the component is disabled or not interactable.
        if (button != null) sb.Append(button.enabled && button.interactable ? " [button]" : " [button, off]");
        // Only a tint other than white is shown.
        if (button != null && image != null && image.color != Color.white) sb.Append(" color=" + image.color);
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null) sb.Append(" alpha=" + group.alpha);
        MeshFilter mesh = t.GetComponent<MeshFilter>();
        if (mesh != null && mesh.mesh != null) sb.Append(" vertices=" + mesh.mesh.vertexCount);
        Renderer r = t.GetComponent<Renderer>();
        if (r != null && r.sharedMaterial != null) sb.Append(" shader=\"" + r.sharedMaterial.shader.name + "\" texture=" + Pixel(r.sharedMaterial.mainTexture as Texture2D));
        SpriteRenderer picture = t.GetComponent<SpriteRenderer>();
        if (picture != null && picture.sprite != null) sb.Append(" sprite=" + picture.sprite.texture.width + "x" + picture.sprite.texture.height);
        Camera camera = t.GetComponent<Camera>();
        if (camera != null) sb.Append(" camera fov=" + camera.fieldOfView + " at " + t.position + " rotation " + t.rotation.eulerAngles);
        // A LoadingBar's child shows its fill from its right anchor, so the cast needs that child
        // to be a RectTransform. Scenes sets Loader's anchorMax to one, which prints fill=1.
        if (t.parent != null && t.parent.GetComponent<LoadingBar>() != null) sb.Append(" fill=" + ((RectTransform)t).anchorMax.x);
        Console.WriteLine(sb);
        foreach (Transform child in t)
        {
            // An inactive child is skipped with its whole subtree, so a hidden RotationCanvas
            // doesn't print.
            if (child.gameObject.activeSelf) Print(child, path + "/" + child.name);
        }
    }
}
