using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders for the scene and the prefabs: objects, components, blank placeholders and
/// blank art, as the Unity editor would have made them.
/// </summary>
public static class Make
{
    /// <summary>Fields that stay empty in the scene: src fills or checks them itself.</summary>
    private static readonly HashSet<string> leftEmpty = new HashSet<string>
    {
        "lastOpenedWindow", "attackEffect", "useEffect", "skillActivePrefab", "buyBox", "simpleBox", "topBox",
        "rareItemBox", "epicItemBox", "legendaryItemBox", "item", "heroEffect", "effect", "backgroundImg"
    };

    public static GameObject Prefab(string name)
    {
        return new GameObject(name, true);
    }

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name, parent != null && parent.isPrefab);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    /// <summary>A new child object holding one component of type T.</summary>
    public static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static Sprite Art(string name)
    {
        return new Sprite(name);
    }

    public static List<T> List<T>(int count, Func<int, T> item)
    {
        return Enumerable.Range(0, count).Select(item).ToList();
    }

    public static List<Sprite> Arts(string name, int count)
    {
        return List(count, i => Art(name + i));
    }

    /// <summary>
    /// Fills each empty UI field of a component with a blank placeholder child named after the
    /// field: texts (with an outline), images, sliders, buttons, toggles, anchors, sounds and art.
    /// A GameObject field becomes a hidden window or badge.
    /// </summary>
    public static T Blank<T>(T component, params string[] keep) where T : Component
    {
        GameObject go = component.gameObject;
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(component) is UnityEngine.Object o && o != null || leftEmpty.Contains(f.Name) || keep.Contains(f.Name))
            {
                continue;
            }
            Type t = f.FieldType;
            object value = null;
            if (t == typeof(Text))
            {
                Text text = Child<Text>(go, f.Name);
                Add<Outline>(text.gameObject);
                value = text;
            }
            else if (t == typeof(Button))
            {
                Button button = Child<Button>(go, f.Name);
                Add<Image>(button.gameObject);
                value = button;
            }
            else if (t == typeof(Image) || t == typeof(Slider) || t == typeof(Toggle) || t == typeof(ParticleSystem) || t == typeof(SpriteRenderer))
            {
                value = Obj(f.Name, go).AddComponent(t);
            }
            else if (t == typeof(AudioSource))
            {
                AudioSource source = Child<AudioSource>(go, f.Name);
                source.clip = new AudioClip(f.Name);
                value = source;
            }
            else if (t == typeof(RectTransform) || t == typeof(Transform))
            {
                value = Obj(f.Name, go).transform;
            }
            else if (t == typeof(GameObject))
            {
                value = Obj(f.Name, go, false);
            }
            else if (t == typeof(Sprite))
            {
                value = Art(f.Name);
            }
            if (value != null)
            {
                f.SetValue(component, value);
            }
        }
        return component;
    }

    /// <summary>A button whose click calls a public method of target, as a call set in the inspector.</summary>
    public static Button Wire(Button button, UnityEngine.Object target, string method, object argument = null)
    {
        button.onClick.AddPersistent(target, method, argument);
        return button;
    }

    public static QuestPoint.Price Price(QuestPoint.Price.PriceType type, int count, float chance = 100)
    {
        return new QuestPoint.Price { priceType = type, priceCount = count, chance = chance, itemRareType = ProgressController.LevelItemPrice.MinRareType.Common };
    }

    public static Battle.BattleStatus Status(Battle.BattleStatus.StatusType type, float lifeTime, bool negative, float chance = 100)
    {
        return new Battle.BattleStatus(type, lifeTime, 1, negative) { chance = chance };
    }
}
