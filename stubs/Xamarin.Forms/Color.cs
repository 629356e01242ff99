// Stand-in for Xamarin.Forms: Color (RGBA clamped to 0..1, HSL maths, hex parsing, named colours).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
	public struct Color
	{
		readonly bool _isDefault;

		public Color(double r, double g, double b, double a)
		{
			_isDefault = false;
			R = Clamp(r);
			G = Clamp(g);
			B = Clamp(b);
			A = Clamp(a);
			ToHsl(R, G, B, out var h, out var s, out var l);
			Hue = h;
			Saturation = s;
			Luminosity = l;
		}

		public Color(double r, double g, double b) : this(r, g, b, 1)
		{
		}

		Color(double h, double s, double l, double a, bool fromHsl)
		{
			_isDefault = false;
			Hue = Clamp(h);
			Saturation = Clamp(s);
			Luminosity = Clamp(l);
			A = Clamp(a);
			ToRgb(Hue, Saturation, Luminosity, out var r, out var g, out var b);
			R = r;
			G = g;
			B = b;
		}

		// Default ("let the platform choose") has every component at -1, as in Xamarin.Forms.
		Color(bool isDefault)
		{
			_isDefault = isDefault;
			R = G = B = A = Hue = Saturation = Luminosity = -1;
		}

		public static Color Default => new Color(true);

		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }
		public double Hue { get; }
		public double Saturation { get; }
		public double Luminosity { get; }

		/// <summary>
		/// Only eight named colours are defined here; the Xamarin.Forms Color struct has the full
		/// named set.
		/// </summary>
		public static readonly Color Transparent = new Color(1, 1, 1, 0);
		public static readonly Color Black = FromRgb(0, 0, 0);
		public static readonly Color White = FromRgb(255, 255, 255);
		public static readonly Color Gray = FromRgb(128, 128, 128);
		public static readonly Color Red = FromRgb(255, 0, 0);
		public static readonly Color Green = FromRgb(0, 128, 0);
		public static readonly Color Blue = FromRgb(0, 0, 255);
		public static readonly Color Orange = FromRgb(255, 165, 0);

		public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);

		public Color WithHue(double hue) => new Color(hue, Saturation, Luminosity, A, true);

		public Color WithSaturation(double saturation) => new Color(Hue, saturation, Luminosity, A, true);

		public Color WithLuminosity(double luminosity) => new Color(Hue, Saturation, luminosity, A, true);

		public static Color FromHsla(double h, double s, double l, double a = 1) => new Color(h, s, l, a, true);

		public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

		public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

		// #RGB, #ARGB, #RRGGBB or #AARRGGBB; anything else is Default.
		public static Color FromHex(string hex)
		{
			if (hex == null)
				return Default;
			hex = hex.Trim().TrimStart('#');
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
				return Default;
			switch (hex.Length)
			{
				case 3:
					return FromRgba(Nibble(value, 2), Nibble(value, 1), Nibble(value, 0), 255);
				case 4:
					return FromRgba(Nibble(value, 2), Nibble(value, 1), Nibble(value, 0), Nibble(value, 3));
				case 6:
					return FromRgba((int)(value >> 16) & 0xff, (int)(value >> 8) & 0xff, (int)value & 0xff, 255);
				case 8:
					return FromRgba((int)(value >> 16) & 0xff, (int)(value >> 8) & 0xff, (int)value & 0xff, (int)(value >> 24) & 0xff);
				default:
					return Default;
			}
		}

		static int Nibble(uint value, int index) => (int)((value >> (4 * index)) & 0xf) * 17;

		static double Clamp(double value) => value < 0 ? 0 : value > 1 ? 1 : value;

		static void ToHsl(double r, double g, double b, out double h, out double s, out double l)
		{
			var max = Math.Max(r, Math.Max(g, b));
			var min = Math.Min(r, Math.Min(g, b));
			l = (max + min) / 2;
			if (max == min)
			{
				h = s = 0;
				return;
			}
			var delta = max - min;
			s = l > 0.5 ? delta / (2 - max - min) : delta / (max + min);
			if (max == r)
				h = (g - b) / delta + (g < b ? 6 : 0);
			else if (max == g)
				h = (b - r) / delta + 2;
			else
				h = (r - g) / delta + 4;
			h /= 6;
		}

		static void ToRgb(double h, double s, double l, out double r, out double g, out double b)
		{
			if (s == 0)
			{
				r = g = b = l;
				return;
			}
			var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
			var p = 2 * l - q;
			r = HueToChannel(p, q, h + 1.0 / 3);
			g = HueToChannel(p, q, h);
			b = HueToChannel(p, q, h - 1.0 / 3);
		}

		static double HueToChannel(double p, double q, double t)
		{
			if (t < 0)
				t += 1;
			if (t > 1)
				t -= 1;
			if (t < 1.0 / 6)
				return p + (q - p) * 6 * t;
			if (t < 0.5)
				return q;
			if (t < 2.0 / 3)
				return p + (q - p) * (2.0 / 3 - t) * 6;
			return p;
		}

		public override bool Equals(object obj) => obj is Color other && this == other;

		public override int GetHashCode() => HashCode.Combine(_isDefault, R, G, B, A);

		public static bool operator ==(Color a, Color b) => a._isDefault == b._isDefault && a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;

		public static bool operator !=(Color a, Color b) => !(a == b);
	}
}
