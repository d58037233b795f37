/* Stand-in for gdi32.dll's GetDeviceCaps, which Mono maps to libgdiplus, where it is missing.
   Desktop.LoadFonts asks it for the screen's pixels per inch: LOGPIXELSX (88) and LOGPIXELSY (90)
   answer 96, as a Windows screen at 100% does; any other index answers 0. */
int GetDeviceCaps(void *hdc, int index)
{
	return index == 88 || index == 90 ? 96 : 0;
}
