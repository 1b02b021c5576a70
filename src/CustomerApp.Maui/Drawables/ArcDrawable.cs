/*
 * Draws a 240-degree gauge. It first strokes the whole track in the fill colour, then overdraws
 * the unfilled end in the empty colour, so the fill shows the ratio of FillValue to MaxValue. The
 * default colours come from ResourceHelper when the drawable is constructed.
 */
using CustomerApp.Helpers;
using Microsoft.Maui.Graphics;

namespace CustomerApp.Drawables;

public class ArcDrawable : IDrawable
{
    public double MaxValue { get; set; }
    public double FillValue { get; set; }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        // This keeps 8 units of inset on every side so the thick stroke is not clipped.
        var rectF = new Rect(8, 8, dirtyRect.Width - (2 * 8), dirtyRect.Height - (2 * 8));

        canvas.StrokeColor = FillColor;

        canvas.StrokeLineCap = LineCap.Butt;

        canvas.Antialias = true;

        canvas.StrokeSize = (float)StrokeSize;

        canvas.DrawArc(rectF, 210, -30, true, false);

        // Testing FillValue first gives 0 instead of NaN when both values are 0.
        var currentValue = FillValue == 0 ? 0 : FillValue / MaxValue;

        // For example, FillValue 25 and MaxValue 100 give 0.25 × 240 = 60, so the value is 150.
        // The empty arc then covers -30 to 150 and leaves the fill visible from 150 to 210.
        var tempValue = 210 - (int)Math.Round((currentValue * 240), MidpointRounding.AwayFromZero);

        canvas.StrokeColor = EmptyColor;

        canvas.Antialias = true;
        canvas.StrokeLineCap = LineCap.Butt;

        // The extra half unit makes the empty arc cover the edges of the fill stroke beneath it.
        canvas.StrokeSize = (float)StrokeSize + 0.5f;
        canvas.DrawArc(rectF, -30, tempValue, false, false);
    }

    public Color EmptyColor { get; set; } = ResourceHelper.Get<Color>("ACGrey2");
    public Color FillColor { get; set; } = ResourceHelper.Get<Color>("Primary");
    public bool Clockwise { get; set; } = true;
    public double StrokeSize { get; set; } = 10;
}
