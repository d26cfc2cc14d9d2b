// Stand-in for the image and video picker plug-in: BackButtonManager imports its namespace but
// calls nothing in it, so it is empty.
namespace ImageAndVideoPicker
{
    public static class PickerPlugin
    {
    }
}
