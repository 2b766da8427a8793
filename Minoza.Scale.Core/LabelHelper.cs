/*
 * Extends MagickImage with one helper that draws a black rectangle outline from a position and a
 * size.
 */
using ImageMagick;

namespace Minoza.Scale.Core
{
    public static class LabelHelper
    {
        public static void Rectangle(this MagickImage img,int x,int y, int width,int height){
            // The fill is transparent, so only the outline appears, and width and height become
            // the far corner.
            var drawables = new Drawables()
                    .StrokeColor(MagickColors.Black)
                    .FillColor(MagickColors.Transparent)
                    .Rectangle(x,y,width+x,y+height);
                drawables.Draw(img);
        }
    }
}
