// Stand-in for Unity 3's Screen and Resolution: the web player's size, its full-screen switch and the display's modes.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		// The web player's size on its page.
		const int pageWidth = 960, pageHeight = 600;
		static bool full;
		static readonly Resolution[] modes =
		{
			new Resolution { width = 800, height = 500, refreshRate = 60 },
			new Resolution { width = 960, height = 600, refreshRate = 60 },
			new Resolution { width = 1280, height = 800, refreshRate = 60 },
			new Resolution { width = 1920, height = 1200, refreshRate = 60 },
		};

		public static int width { get; private set; } = pageWidth;
		public static int height { get; private set; } = pageHeight;

		// Leaving full screen puts the player back on its page at the page's size.
		public static bool fullScreen
		{
			get { return full; }
			set
			{
				full = value;
				if (!value)
				{
					width = pageWidth;
					height = pageHeight;
				}
			}
		}

		public static Resolution[] resolutions
		{
			get { return (Resolution[])modes.Clone(); }
		}

		// As Unity: the display's own mode (the largest), not the player's size.
		public static Resolution currentResolution
		{
			get { return modes[modes.Length - 1]; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			full = fullscreen;
		}

		internal static void ResetAll()
		{
			width = pageWidth;
			height = pageHeight;
			full = false;
		}
	}
}
