namespace Welsavex.TIFF
{
}
