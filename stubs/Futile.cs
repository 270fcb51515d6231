// Stand-in for Futile (the game's first-pass assembly): sprites and containers that keep their
// properties and children. Nothing is rendered; atlas elements are blank, named entries.
using System.Collections.Generic;
using UnityEngine;

public class FNode
{
    public float x;
    public float y;
    public float alpha = 1f;
    public float scaleX = 1f;
    public float scaleY = 1f;
    public float rotation;
    public bool isVisible = true;
    public FContainer container;

    public float scale
    {
        get { return scaleX; }
        set { scaleX = value; scaleY = value; }
    }
}

public class FContainer : FNode
{
    public List<FNode> children = new List<FNode>();

    public void AddChild(FNode node)
    {
        node.container?.RemoveChild(node);
        children.Add(node);
        node.container = this;
    }

    public void RemoveChild(FNode node)
    {
        if (children.Remove(node)) node.container = null;
    }
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public FShader shader;
    public Color color = Color.white;

    public FSprite(string elementName, bool quadType = true)
    {
        element = Futile.atlasManager.GetElementWithName(elementName);
    }
}

public class FAtlasElement
{
    public string name;
}

public class FAtlasManager
{
    /// <summary>
    /// Any name yields a new blank element here, whereas Futile looks the name up among the
    /// elements of its loaded atlases.
    /// </summary>
    public FAtlasElement GetElementWithName(string name)
    {
        return new FAtlasElement { name = name };
    }
}

public class FShader
{
    public string name;

    public FShader(string name)
    {
        this.name = name;
    }
}

public class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}
