// Stands in for NGUI's drawn elements: UIRect (the base that has an alpha), UIPanel, UIWidget, UILabel, UISprite
// and UITexture. They keep what the scripts give them (text, sprite name, texture, colour, alpha, depth, size);
// nothing is drawn.
using UnityEngine;

// The common base of panels and widgets: what TweenAlpha fades.
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIPanel : UIRect
{
	[SerializeField]
	protected int mDepth = 0;

	[SerializeField]
	protected float mAlpha = 1f;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}

public class UIWidget : UIRect
{
	[SerializeField]
	protected Color mColor = Color.white;

	[SerializeField]
	protected int mDepth = 0;

	[SerializeField]
	protected int mWidth = 100;

	[SerializeField]
	protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
	}

	public int height
	{
		get { return mHeight; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField]
	protected string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	// NGUI fits the label to its printed text. Nothing prints the text here, so size and place stay as they are.
	public void MakePixelPerfect()
	{
	}
}

public class UISprite : UIWidget
{
	[SerializeField]
	protected string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIWidget
{
	[SerializeField]
	protected Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	// Sizes the widget to its texture, one pixel per unit.
	public void MakePixelPerfect()
	{
		if (mTexture == null)
		{
			return;
		}
		mWidth = mTexture.width;
		mHeight = mTexture.height;
	}
}
