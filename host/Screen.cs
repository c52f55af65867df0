/*
 * Turns the scene into change lines for a caller that polls. Each Changes call compares every
 * object's active flag with what the previous call stored. For objects active in the hierarchy, it
 * also compares their texts, slider values and image sprite. It then does the same for the queued
 * info messages, the positions of active quest points and the Notes lines. Each stored value is
 * replaced as it is compared, so every call moves the baseline and a change is returned only once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen as text: what changed since it was last read. Art is blank, so the screen is its
/// texts, bars and pictures, the windows shown or hidden, the info messages, the buttons that appear, the tappable
/// points and what the browser, store and ads stand-ins were handed.
/// </summary>
public class ScreenText
{
    private readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();
    private readonly Dictionary<Slider, string> bars = new Dictionary<Slider, string>();
    private readonly Dictionary<Image, Sprite> sprites = new Dictionary<Image, Sprite>();
    private readonly Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();
    private List<string> messages = new List<string>();
    private string points = "";
    private int notes;

    public List<string> Changes()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in Game.Hierarchy())
        {
            // Compares the object's own flag, so children hidden along with their parent give no
            // lines of their own. An object seen for the first time is listed only when it is
            // visible and has a Button.
            if (shown.TryGetValue(go, out bool was) && was != go.activeSelf)
            {
                lines.Add((go.activeSelf ? "shown " : "hidden ") + Game.Path(go));
            }
            else if (!shown.ContainsKey(go) && go.activeInHierarchy && go.GetComponent<Button>() != null)
            {
                lines.Add("+ " + Game.Path(go));
            }
            shown[go] = go.activeSelf;
            // Values under an inactive object keep their stored state, so a text changed while
            // hidden is reported once the object is visible again.
            if (!go.activeInHierarchy)
            {
                continue;
            }
            foreach (Component c in go.components.Where(c => c is Text || c is TextMesh))
            {
                string text = c is Text t ? t.text : ((TextMesh)c).text;
                if (texts.TryGetValue(c, out string old) ? old != text : text != "")
                {
                    lines.Add(Game.Path(go) + ": " + text.Replace("\n", " / "));
                }
                texts[c] = text;
            }
            Slider slider = go.GetComponent<Slider>();
            // Example: value 3.456 of 10 gives [3.46/10]. A bar seen for the first time is listed
            // only when its value is not zero.
            string bar = slider == null ? null : "[" + slider.value.ToString("0.##") + "/" + slider.maxValue.ToString("0.##") + "]";
            if (slider != null && (bars.TryGetValue(slider, out string last) ? last != bar : slider.value != 0))
            {
                lines.Add(Game.Path(go) + ": " + bar);
            }
            if (slider != null)
            {
                bars[slider] = bar;
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null && (!sprites.TryGetValue(image, out Sprite before) || before != image.sprite))
            {
                lines.Add(Game.Path(go) + " = " + image.sprite.name);
            }
            if (image != null)
            {
                sprites[image] = image.sprite;
            }
        }

        List<string> queued = InfoMessageUI.instance == null ? new List<string>() : InfoMessageUI.instance.messages.ToList();
        // Matched by content, so a message already queued at the last call is not listed again.
        lines.AddRange(queued.Where(m => !messages.Contains(m)).Select(m => "info: " + m));
        messages = queued;

        string now = string.Join(", ", Game.Hierarchy().Where(go => go.activeInHierarchy && go.GetComponent<Collider2D>() != null && go.tag == "QuestPoint")
            .Select(go => go.name + " " + go.transform.position));
        if (now != points)
        {
            lines.Add("points: " + (now == "" ? "none" : now));
            points = now;
        }

        lines.AddRange(Notes.lines.Skip(notes));
        notes = Notes.lines.Count;
        return lines;
    }
}
