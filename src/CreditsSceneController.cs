/*
 * Plays the credits scene. It builds one TextMeshPro rich-text string from a list of headings,
 * names, spacers and a sprite, then scrolls that text upward for the length of the scene's music
 * and returns to the main menu. Start fades the fader out, fills the text and waits a frame for
 * layout. It then starts a linear DOTween scroll whose completion fades to black and calls exit a
 * second later. Until skipKeyBindings is cleared, Update lets the skip keys call exit at any time.
 */
using UnityEngine;
using TMPro;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class CreditsSceneController : MonoBehaviour
{
	[SerializeField] TextMeshProUGUI Text;      // Text to be added to mega structure
	[SerializeField] Image Fader;               // Image to fade to black in the end of the credits
	[SerializeField] AudioSource musicSource;   // The music is also played on the scene and it is the reference for the credits

	/// <summary>
	/// Null means skipping is off; Update checks this before calling CheckKeys.
	/// </summary>
	SkipKeyBindings skipKeyBindings;

	/// <summary>
	/// Scales every size and gap below; at 1 the text sizes are 80, 60 and 55 and the image size is
	/// 300.
	/// </summary>
	private const float textMultiplier = 1f;

	private const float h1 = 80 * textMultiplier;
	private const float h2 = 60 * textMultiplier;
	private const float h3 = 55 * textMultiplier;
	private const float imageSize = 300 * textMultiplier;

	private const float space_h1 = 60 * textMultiplier;
	private const float space_h2 = 20 * textMultiplier;

	/// <summary>
	/// Inserted verbatim into TextMeshPro color tags.
	/// </summary>
	private const string color = "#FFFFFF";
	private const string titleColor = "#002395";

	IEnumerator Start()
	{
		skipKeyBindings = new SkipKeyBindings();

		// Fades the fader's alpha to 0 over one second; the end of the scroll reverses this.
		Fader.CrossFadeAlpha(0, 1, false);

		// Create all the credits text
		Text.text = buildCreditsText();

		yield return null;      // To give time for assets to settle down and let the text end up with its final size

		// The scroll moves the text up by its own height plus 1080 units over the clip length
		// minus 2 seconds. For example, a 120 s clip scrolls for 118 s, then fades for 1 s, then
		// exits.
		Vector2 canvasSize = Text.GetComponent<RectTransform>().sizeDelta;

		// Tween to move the whole text until the music ends (also fading out to black during an interval of 1s)
		Text.rectTransform.DOAnchorPosY(canvasSize.y + 1080, musicSource.clip.length - 2).SetEase(Ease.Linear)
		.OnComplete(() =>
		{
			// Stops Update from calling exit during the closing fade, which would load the menu a
			// second time alongside the pending Invoke.
			skipKeyBindings = null;
			Fader.CrossFadeAlpha(1, 1, false);
			// Invoke finds the method by its name string, so renaming exit breaks this call
			// without a compile error.
			Invoke("exit", 1);
		});
	}

	private void Update()
	{
		if (skipKeyBindings != null && skipKeyBindings.CheckKeys())
		{
			onSkipClick();
		}
	}

	private void onSkipClick()
	{
		exit();
	}

	/// <summary>
	/// Clearing skipping first keeps Update from requesting the main menu again on later frames.
	/// </summary>
	private void exit()
	{
		skipKeyBindings = null;
		SceneLoader.LoadScene(SceneId.MainMenu);
	}

	//
	// Credit Text builder
	//

	private class CreditsItem
	{}

	/// <summary>
	/// Rendered as a sized line, wrapped in a color tag only when color is not null.
	/// </summary>
	private class CreditsText: CreditsItem
	{
		public string text;
		public float size;
		public string color;

		public CreditsText(string text, float size, string color = null)
		{
			this.text = text;
			this.size = size;
			this.color = color;
		}
	}

	/// <summary>
	/// Rendered as a TextMeshPro sprite tag naming a sprite asset and a sprite in it, inside a size
	/// tag.
	/// </summary>
	private class CreditsImage: CreditsItem
	{
		public string spriteAssetName;
		public string imageName;
		public float imageSize;
		public CreditsImage(string spriteAssetName, string imageName, float imageSize)
		{
			this.imageSize = imageSize;
			this.spriteAssetName = spriteAssetName;
			this.imageName = imageName;
		}
	}

	/// <summary>
	/// Vertical gap drawn as a newline at the given font size, so larger values give taller gaps.
	/// </summary>
	private class CreditsSpace: CreditsItem
	{
		public float height;
		public CreditsSpace(float height)
		{
			this.height = height;
		}
	}

	/// <summary>
	/// Converts items in list order. Types are compared exactly, so a subclass of these item types
	/// matches no branch and is dropped. Text and image lines end with AppendLine, while a space
	/// adds only its sized newline; for example, CreditsSpace(60) becomes
	/// "&lt;size=60&gt;\n&lt;/size&gt;".
	/// </summary>
	private string buildCreditsText()
	{
		StringBuilder textBuilder = new StringBuilder();

		foreach (CreditsItem item in getCreditsStructure())
		{
			if (item.GetType() == typeof(CreditsText))
			{
				var text = (CreditsText)item;
				string finalText = getSizedText(text.text, text.size);
				
				// For size 60 and a color, this yields the color tag around the size tag around
				// the text.
				textBuilder.AppendLine(text.color != null ? getColoredText(finalText, text.color) : finalText);
			}
			else if(item.GetType() == typeof(CreditsImage))
			{
				var image = (CreditsImage)item;
				string finalImage = getGraphics(image.spriteAssetName, image.imageName, image.imageSize);

				textBuilder.AppendLine(finalImage);
			}
			else if(item.GetType() == typeof(CreditsSpace))
			{
				var space = (CreditsSpace)item;
				string finalSpace = getSizedText("\n", space.height);

				textBuilder.Append(finalSpace);
			}
		}

		return textBuilder.ToString();
	}

	/// <summary>
	/// Lists the credits in display order, top to bottom. Headings come from Language.Get keys and
	/// follow the loaded language; all other lines are literal. Most sections open with a space_h1
	/// gap, a heading and a space_h2 gap.
	/// </summary>
	private List<CreditsItem> getCreditsStructure()
	{
		List<CreditsItem> creditsItems = new List<CreditsItem>();

		creditsItems.Add(new CreditsText(Language.Get("app-name"), h1, titleColor));

		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText(Language.Get("credits-director"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Nuno Alves", h3, color));

		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsText(Language.Get("credits-design"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Inês Moura", h3, color));
		creditsItems.Add(new CreditsText("Bruno Teixeira", h3, color));
		creditsItems.Add(new CreditsText("Hugo Pereira", h3, color));
		
		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsText(Language.Get("credits-programming"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Filipe Rocha", h3, color));
		creditsItems.Add(new CreditsText("Sérgio Nunes", h3, color));
		creditsItems.Add(new CreditsText("Pedro Matos", h3, color));
		creditsItems.Add(new CreditsText("Miguel Sousa", h3, color));
		creditsItems.Add(new CreditsText("Vasco Lima", h3, color));
		creditsItems.Add(new CreditsText("Gonçalo Reis", h3, color));
		creditsItems.Add(new CreditsText("Diogo Faria", h3, color));

		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsText(Language.Get("credits-sound"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Nuno Alves", h3, color));

		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsText(Language.Get("credits-thanks"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Dr.ª Helena Ribeiro", h3, color));
		creditsItems.Add(new CreditsText("Dr. Artur Mendes", h3, color));
		creditsItems.Add(new CreditsText("Jorge Campos", h3, color));
		creditsItems.Add(new CreditsText("Fábio Lopes", h3, color));
		creditsItems.Add(new CreditsText("Manuel Pinheiro", h3, color));
		creditsItems.Add(new CreditsText("Jan Becker", h3, color));
		creditsItems.Add(new CreditsText("Lukas Becker", h3, color));
		creditsItems.Add(new CreditsText("Prof. Simão Cardoso", h3, color));
		creditsItems.Add(new CreditsText("Tomás Correia", h3, color));
		creditsItems.Add(new CreditsText("Anja Vogel", h3, color));
		creditsItems.Add(new CreditsText("Marta Fonseca", h3, color));
		creditsItems.Add(new CreditsText("Peter Krause", h3, color));
		creditsItems.Add(new CreditsText("Escola Exemplo", h3, color));
		creditsItems.Add(new CreditsText("Município Exemplo", h3, color));
		creditsItems.Add(new CreditsText("Example Music Academy", h3, color));
		creditsItems.Add(new CreditsText("Microsoft Portugal", h3, color));
		
		creditsItems.Add(new CreditsSpace(space_h1));
		creditsItems.Add(new CreditsText(Language.Get("credits-licenses"), h2, titleColor));
		
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("CSV Parser (C#)", h3, color));
		creditsItems.Add(new CreditsText("Ivan Petrov", h3, color));
		creditsItems.Add(new CreditsText("codeproject.com/info/cpol10.aspx", h3, color));

		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("NanoXML", h3, color));
		creditsItems.Add(new CreditsText("SampleDev", h3, color));
		creditsItems.Add(new CreditsText("codeproject.com/info/cpol10.aspx", h3, color));

		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("NAudio", h3, color));
		creditsItems.Add(new CreditsText("Oliver Grant", h3, color));
		creditsItems.Add(new CreditsText("naudio.codeplex.com/license", h3, color));

		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText(Language.Get("credits-fonts"), h2, titleColor));
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Boris Black Bloxx", h3, color));
		creditsItems.Add(new CreditsText("Karl Weber", h3, color));
		
		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsText("Suplexmentary Comic NC", h3, color));
		creditsItems.Add(new CreditsText("Dana Cruz", h3, color));

		creditsItems.Add(new CreditsSpace(space_h2));
		creditsItems.Add(new CreditsImage("Cyrolia", "Cyrolia", imageSize));
		creditsItems.Add(new CreditsText("Copyright © 2014-2019", h3, color));

		return creditsItems;
	}

	/// <summary>
	/// The size is formatted with the current culture; with textMultiplier at 1 every size is
	/// whole, so no decimal separator appears.
	/// </summary>
	private string getSizedText(string text, float size)
	{
		return $"<size={size}>{text}</size>";
	}

	private string getColoredText(string text, string color)
	{
		return $"<color={color}>{text}</color>";
	}

	private string getGraphics(string spriteAssetName, string imageName, float imageSize)
	{
		return $"<size={imageSize}><sprite=\"{spriteAssetName}\" name={imageName}></size>";
	}
}
