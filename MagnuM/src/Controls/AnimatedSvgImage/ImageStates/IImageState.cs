/*
 * State of an animated image: visibility and activity flags, a timed Update step, and its current
 * Frame.
 */
namespace MagnuM.Controls.AnimatedSvgImage.ImageStates
{
    public interface IImageState
    {
        bool IsVisible { get; set; }
        bool IsActive { get; set; }

        bool Update(int milsec);
        Frame GetCurrentFrame();
    }
}
