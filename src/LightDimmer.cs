using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//don't add multiple of these to the same object please. Use separate objects for more level of control
[RequireComponent(typeof(Renderer))]
public class LightDimmer : MonoBehaviour
{
    /// <summary>
    /// Each new target must differ from the current alpha by at least this much; if the range
    /// between min and max intensity is narrower than this, the retry loop never ends.
    /// </summary>
    public float minDifference = 0.2f;

    public float minIntensity = 0.5f;

    public float maxIntensity = 1f;

    public float changeSpeed = 0.5f;

    private Material material;

    private SpriteRenderer spriteRenderer;

    IEnumerator Start()
    {
        this.Setup();
        bool shouldStartDim = true;
        float targetAlpha = 0f;

        while (true)
        {
            Color color = this.GetColor();
            if (shouldStartDim)
            {
                // Picks a new alpha until it differs enough from the current one.
                do
                {
                    targetAlpha = Random.Range(this.minIntensity, this.maxIntensity);
                } while (Mathf.Abs(targetAlpha - color.a) < this.minDifference);

                shouldStartDim = false;
            }

            //animate alpha up and down
            while (color.a != targetAlpha)
            {
                if (color.a > targetAlpha)
                {
                    color.a -= Time.deltaTime * this.changeSpeed;

                    if (color.a <= targetAlpha)
                    {
                        color.a = targetAlpha;
                        shouldStartDim = true;
                    }
                }
                else
                {
                    color.a += Time.deltaTime * this.changeSpeed;

                    if (color.a >= targetAlpha)
                    {
                        color.a = targetAlpha;
                        shouldStartDim = true;
                    }
                }
                // The color is written back every frame because GetColor returns a copy.
                this.SetColor(color);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Checks to see if we have a SpriteRenderer, instead of Renderer and then sets up the reference accordingly
    /// </summary>
    private void Setup()
    {
        var renderer = GetComponent<Renderer>();
        if(renderer is SpriteRenderer)
        {
            this.spriteRenderer = (SpriteRenderer) renderer;
        }
        else
        {
            // Uses the renderer's own material instance, so other objects sharing the material are
            // not affected.
            this.material = renderer.material;
        }
    }

    /// <summary>
    /// Gets the Color of either the material or the SpriteRenderer, ideally, just one is set 
    /// </summary>
    /// <returns></returns>
    private Color GetColor()
    {
        if(this.material != null)
        {
            return this.material.color;
        }
        else if(this.spriteRenderer != null)
        {
            return this.spriteRenderer.color;
        }
        else
        {
            // Reached only when Setup found neither a material nor a sprite renderer.
            throw new System.Exception("Missing Required Component");
        }
    }

    /// <summary>
    /// Similar to GetColor, sets the appropriate color to either Material color or SpriteRenderer color.
    /// </summary>
    /// <param name="color"></param>
    private void SetColor(Color color)
    {
        if(this.material != null)
        {
            this.material.color = color;
        }
        else if(this.spriteRenderer != null)
        {
            this.spriteRenderer.color = color;
        }
        else
        {
            throw new System.Exception("Missing Required Component");
        }
    }
}
