/*
 * Bends an NGUI label's text along an arc by moving and rotating each glyph quad after the label
 * fills its vertex buffer. OnEnable subscribes OnPostFill and marks the label changed to force a
 * refill; OnDisable unsubscribes so that re-enabling does not add a second handler and bend the
 * text twice. Runs in edit mode too, so the arc shows in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(UILabel))]
public class NGUICurveLabel : MonoBehaviour
{

    [SerializeField]
    UILabel _curLabel;

    [SerializeField]
	float _radiusPosition = 50f;
	/// <summary>
	/// Scales 90 degrees into the tilt limit: glyph rotation stays within plus or minus 90 times
	/// this value.
	/// </summary>
	[SerializeField, Range(0, 1)]
	float _clampRaduisKoef = 0.15f;
	[SerializeField, Range(0, 1)]
	float _rotateKoef = 1f;

    void OnEnable()
    {
        if (_curLabel == null)
        {
            _curLabel = GetComponent<UILabel>();
        }

        _curLabel.onPostFill += OnPostFill;
        UpdateLabel();
    }

	private void OnDisable()
    {
        _curLabel.onPostFill -= OnPostFill;
	}

	public void UpdateLabel()
    {
		_curLabel.MarkAsChanged();
	}

	void OnPostFill(UIWidget widget, int bufferOffset, List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
    {
		if (verts == null)
			return;

		int size = verts.Count;
		if (verts == null || size == 0)
			return;

        if (_curLabel == null)
        {
            return;
        }

		try
		{
			int quadsPerSymbol = _curLabel.quadsPerCharacter;
			// Four vertices per quad: 24 vertices with 2 quads per character give 3 glyphs.
			int symbolInText = size / quadsPerSymbol / 4; //quad

            Matrix4x4 matrix = Matrix4x4.identity;
            Vector3 curPos = Vector3.zero;
            Quaternion curRotation = Quaternion.identity;
            Vector3 curScale = Vector3.one;
            
            int i;
            int indexSymb;
            int index;
            Vector3 center = Vector3.zero;
            Vector3 value = Vector3.zero;

            int half = symbolInText / 2;
            int need;
            if(symbolInText %2 == 0)
            {
                need = 0;
            }
            else
            {
                need = 1;
            }
            int count = half + need;
            
            // Vertices are treated as quadsPerSymbol consecutive blocks of symbolInText quads, and
            // each block is bent the same way.
            for (int symbolNum = 0; symbolNum < quadsPerSymbol; symbolNum++)
            {

                // Heights are measured from the first glyph's height, so the first glyph keeps its
                // place and the others rise by their difference to it.
                float yCenter = symbolInText <= 0 ? 0: GetYByRaduis(0, symbolInText);

                for (int currentSymbol = 0; currentSymbol < symbolInText; currentSymbol++)
                {
                    i = currentSymbol;
    
                    index = symbolNum * symbolInText * 4 + i * 4;
                    if (index >= size)
                        continue;

                    center = GetCenter(verts, index, 4);

                    curPos = new Vector3(0, GetYByRaduis(i, symbolInText) - yCenter, 0);
                    curRotation = Quaternion.Euler(0, 0, GetRotateByRaduis(i, symbolInText));

                    // The vertex is moved to the glyph's center before this matrix is applied, so
                    // the rotation turns the glyph about its own center before the lift.
                    matrix.SetTRS(curPos, curRotation, curScale);
                    
                    for (indexSymb = index; indexSymb < index + 4; indexSymb++)
                    {
                        value = verts[indexSymb];
                        value -= center;
                        value = matrix.MultiplyPoint3x4(value);
                        value += center;
                        verts[indexSymb] = value;
                    }

                }
            }
	    }
        catch(System.Exception)
        {
            // Any exception disables the component, so later fills are left straight.
            enabled = false;
        }
    }

    /// <summary>
    /// Spaces letters evenly across the circle's diameter and returns the circle's height at each:
    /// with radius 50 and 3 letters the step is 100/4 = 25, x runs -25, 0, 25, and heights are
    /// 43.3, 50, 43.3, so the middle glyph rises 6.7 above the first.
    /// </summary>
    private float GetYByRaduis(int numLetter, int countLetter)
    {
        numLetter++;
        countLetter++;

        float step = 2 * _radiusPosition / countLetter;
        float x = -_radiusPosition + step * numLetter;
        return Mathf.Sqrt(_radiusPosition * _radiusPosition - x * x);
    }

    /// <summary>
    /// Tilts letters evenly from positive to negative: with koef 0.15 and 3 letters, clamp is 13.5
    /// and the step is 27/4 = 6.75, giving 6.75, 0 and -6.75 degrees, times _rotateKoef.
    /// </summary>
    private float GetRotateByRaduis(int numLetter, int countLetter)
    {
        numLetter++;
        countLetter++;

        float clamp = 90 * _clampRaduisKoef;
        float step = 2 * clamp / countLetter;
        return (clamp - step * numLetter) * _rotateKoef;
    }

	private Vector3 GetCenter(List<Vector3> verts, int firstVert, int length)
	{
		Vector3 result = verts[firstVert];
		for (int i = firstVert + 1; i < firstVert + length; i++)
        {
			result += verts[i];
		}
		return result/length;
	}
}
