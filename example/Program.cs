// The host's part, as Unity would do it: builds the one scene that fits every script, attaches
// the named components, runs the frames with the given keys, pose and glove events, then prints
// the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Hi5_Interaction_Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host side of a run: Main reads the options, Build makes the scene and adds the scripts, each
/// frame applies a pose line, dispenses glove events and runs the engine, and PrintScreen dumps
/// what the scripts left on the UI and audio components.
/// </summary>
public static class Example
{
    /// <summary>
    /// Set after the first Main call, so a second call in the same process does not register the
    /// logger twice on the single Hi5_Interaction_Message instance.
    /// </summary>
    static bool listening;
    static readonly string[] Fingers = { "Thumb", "Index", "Middle", "Ring", "Pinky" };

    /// <summary>
    /// Returns 2 with the usage line when no component list is given, else 0 after the frames; a
    /// malformed number or an unknown key or event name throws from int.Parse or Enum.Parse
    /// instead.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: example COMPONENT[,COMPONENT...] [--frames N] [--key FRAME:KEY] [--pose FILE] [--event FRAME:EClap|EPoke] [--realtime]");
            return 2;
        }
        int frames = 1;
        // --realtime takes no value, so it is removed before the pair loop; left in, it would
        // shift every later option off its value.
        bool realtime = args.Contains("--realtime");
        args = args.Where(a => a != "--realtime").ToArray();
        string[] pose = { };
        List<(int frame, KeyCode key)> keys = new List<(int, KeyCode)>();
        List<(int frame, EEventObjectType type)> events = new List<(int, EEventObjectType)>();
        // Options come as name-value pairs after args[0], and a trailing name without a value is
        // skipped; for "a --frames 3 --key 2:A" the loop reads i = 1 and i = 3.
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            // Split for every option, though only --key and --event use the halves; "2:A" gives at
            // = {"2", "A"}.
            string[] at = args[i + 1].Split(':');
            switch (args[i])
            {
                case "--frames": frames = int.Parse(args[i + 1]); break;
                // Blank lines are dropped so each remaining line is the pose for one frame.
                case "--pose": pose = File.ReadAllLines(args[i + 1]).Where(l => l.Trim() != "").ToArray(); break;
                case "--key": keys.Add((int.Parse(at[0]), Enum.Parse<KeyCode>(at[1]))); break;
                case "--event": events.Add((int.Parse(at[0]), Enum.Parse<EEventObjectType>(at[1]))); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }

        // Clears the scene, frame count and keys that an earlier run may have left before the new
        // objects are built.
        Engine.Reset();
        GameObject root = Build(args[0].Split(','));
        // Build always puts this item with idObject 1 on the root; its id goes into every event
        // dispensed below.
        Hi5_Glove_Interaction_Item item = root.GetComponent<Hi5_Glove_Interaction_Item>();
        if (!listening)
            Hi5_Interaction_Message.GetInstance().RegisterMessage((key, p1, p2) =>
            {
                // Object events are the ones this loop dispenses itself, so only other keys that
                // scripts send are printed.
                if (key != Hi5_Glove_Interaction_Message.Hi5_MessageMessageKey.messageObjectEvent)
                    Debug.Log("message: " + key);
            });
        listening = true;
        // Frames count from 1, which matches the FRAME numbers of --key and --event and
        // Engine.frameCount after RunFrame.
        for (int frame = 1; frame <= frames; frame++)
        {
            if (pose.Length > 0)
                Pose(root, pose[(frame - 1) % pose.Length]);
            // Events go out before RunFrame, so receivers get them ahead of this frame's Start and
            // Update calls.
            foreach (var e in events.Where(e => e.frame == frame))
                Hi5_Interaction_Message.GetInstance().DispenseMessage(Hi5_Glove_Interaction_Message.Hi5_MessageMessageKey.messageObjectEvent,
                    new Hi5_Glove_Interaction_Object_Event_Data { mObjectId = item.idObject, mEventType = e.type }, null, null, null);
            // Only the keys listed for this frame are passed, since the engine replaces its key
            // set each frame.
            Engine.RunFrame(keys.Where(k => k.frame == frame).Select(k => k.key));
            // As in Unity a frame then lasts 1/60 s, for scripts whose programs beside them must keep up.
            if (realtime)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime));
        }
        PrintScreen();
        return 0;
    }

    /// <summary>
    /// root: 0 left rig, 1 right rig (each rig -> child 0 -> wrist -> five fingers), 2 UI (0 slider
    /// object, 1 Status, 2 Word, 3 Count, 4 Record, 5 Record_Title). The named components go on the
    /// root, timebar on the slider object.
    /// </summary>
    public static GameObject Build(string[] components)
    {
        // The root's AudioSource and Text are what PrintScreen reports and what empty Text fields
        // of the scripts are given below.
        GameObject root = new GameObject("Gloves");
        root.AddComponent<AudioSource>();
        root.AddComponent<Text>();
        root.AddComponent<Hi5_Glove_Interaction_Item>().idObject = 1;
        foreach (string side in new[] { "Left", "Right" })
        {
            // Each side makes Rig, HandModel and Hand in a chain; the Hand is the wrist whose five
            // children follow Fingers order, as Pose expects.
            GameObject wrist = Child(Child(Child(root, side + "Rig"), side + "HandModel"), side + "Hand");
            foreach (string finger in Fingers)
            {
                // The thumb starts at joint 1 and runs to 3; other fingers get an unnumbered base
                // first, as LeftHandIndex, then Index1, Index2, Index3, so each finger has three
                // numbered joints.
                GameObject joint = Child(wrist, side + "Hand" + finger + (finger == "Thumb" ? "1" : ""));
                for (int n = finger == "Thumb" ? 2 : 1; n <= 3; n++)
                    joint = Child(joint, side + "Hand" + finger + n);
            }
        }
        // UI becomes the root's third child, after the two rigs that Pose reaches as children 0
        // and 1.
        GameObject ui = Child(root, "UI");
        GameObject sliderObject = Child(ui, "TimeBar");
        Slider slider = sliderObject.AddComponent<Slider>();
        Child(sliderObject, "Background");
        Child(Child(sliderObject, "Fill Area"), "Fill").AddComponent<Image>();
        Child(sliderObject, "Handle Slide Area");
        Child(sliderObject, "Label").AddComponent<Text>();
        foreach (string name in new[] { "Status", "Word", "Count", "Record", "Record_Title" })
            Child(ui, name).AddComponent<Text>();

        // Assembly.GetType needs the full, case-exact type name, so a script in a namespace must
        // be named with it.
        Assembly scripts = typeof(JSONtraining).Assembly;
        foreach (string name in components)
        {
            Type type = scripts.GetType(name) ?? throw new ArgumentException("no script named " + name);
            // Only a script named exactly timebar goes on the slider object; every other one goes
            // on the root.
            Component c = (name == "timebar" ? sliderObject : root).AddComponent(type);
            // Public Slider and Text fields left empty get the slider and a Text, as the inspector would.
            foreach (FieldInfo f in type.GetFields().Where(f => f.GetValue(c) == null))
                if (f.FieldType == typeof(Slider))
                    f.SetValue(c, slider);
                else if (f.FieldType == typeof(Text))
                    f.SetValue(c, root.GetComponent<Text>());
        }
        return root;
    }

    /// <summary>
    /// The GameObject constructor adds the new object as a scene root, and setting its parent takes
    /// it off the roots again.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>96 numbers: per hand (left, right) the wrist and 15 joints, x y z each.</summary>
    static void Pose(GameObject root, string line)
    {
        // Numbers may be separated by any whitespace and are parsed in the invariant culture, so
        // "0.5" reads the same everywhere; a line with fewer than 96 numbers throws an index error
        // below.
        float[] v = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        int n = 0;
        for (int hand = 0; hand < 2; hand++)
        {
            Transform wrist = root.transform.GetChild(hand).GetChild(0).GetChild(0);
            List<Transform> joints = new List<Transform> { wrist };
            for (int finger = 0; finger < 5; finger++)
            {
                Transform joint = wrist.GetChild(finger);
                // Every finger but the thumb skips its unnumbered base, so all five start at joint
                // 1.
                if (finger > 0)
                    joint = joint.GetChild(0);
                // Takes three joints down the first-child chain; the null set after the third is
                // never used.
                for (int k = 0; k < 3; k++, joint = joint.childCount > 0 ? joint.GetChild(0) : null)
                    joints.Add(joint);
            }
            // Sixteen transforms per hand, the wrist then three joints for each finger; n carries
            // on into the right hand, whose wrist takes numbers 48 to 50.
            foreach (Transform joint in joints)
            {
                joint.localEulerAngles = new Vector3(v[n], v[n + 1], v[n + 2]);
                n += 3;
            }
        }
    }

    /// <summary>
    /// Walks every scene object in tree order, one line per shown component; colours and slider
    /// values print in the stub's ToString formats.
    /// </summary>
    static void PrintScreen()
    {
        Console.WriteLine("--- screen ---");
        foreach (GameObject o in Engine.Objects())
        {
            foreach (Text t in o.GetComponents<Text>())
                Console.WriteLine($"Text {o.name}: {t.text}");
            foreach (Slider s in o.GetComponents<Slider>())
                Console.WriteLine($"Slider {o.name}: {s.value}");
            foreach (Image i in o.GetComponents<Image>())
                Console.WriteLine($"Image {o.name}: {i.color}");
            foreach (Hi5_Glove_Interaction_Item i in o.GetComponents<Hi5_Glove_Interaction_Item>())
                Console.WriteLine($"Item {o.name}: {i.color}");
            foreach (AudioSource a in o.GetComponents<AudioSource>())
                Console.WriteLine(a.clip == null ? $"AudioSource {o.name}: no clip"
                    : $"AudioSource {o.name}: {a.clip.samples} samples, {a.clip.frequency} Hz, {(a.isPlaying ? "playing" : "stopped")}");
        }
        // The active scene is Main unless a script called LoadScene during the frames.
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
    }
}
