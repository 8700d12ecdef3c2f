// Stand-in for UnityEngine.Quaternion (Unity engine): only the members the game's scripts and the other stand-ins use.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Degrees; Unity applies Z, then X, then Y.
		public static Quaternion Euler(float x, float y, float z) { return FromEulerRad(x * Mathf.Deg2Rad, y * Mathf.Deg2Rad, z * Mathf.Deg2Rad); }
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
		// Unity's old (obsolete) call that takes radians.
		public static Quaternion EulerAngles(float x, float y, float z) { return FromEulerRad(x, y, z); }

		static Quaternion FromEulerRad(float x, float y, float z)
		{
			double hx = x * 0.5, hy = y * 0.5, hz = z * 0.5;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		// Degrees, each in [0, 360).
		public Vector3 eulerAngles
		{
			get
			{
				double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
				double s = n > 0 ? 2.0 / n : 0.0;
				double m00 = 1 - s * (y * y + z * z), m02 = s * (x * z + w * y);
				double m10 = s * (x * y + w * z), m11 = 1 - s * (x * x + z * z), m12 = s * (y * z - w * x);
				double m20 = s * (x * z - w * y), m22 = 1 - s * (x * x + y * y);
				double ex, ey, ez;
				double sx = -m12;
				if (sx >= 0.999999)
				{
					ex = Math.PI / 2; ey = Math.Atan2(-m20, m00); ez = 0;
				}
				else if (sx <= -0.999999)
				{
					ex = -Math.PI / 2; ey = Math.Atan2(-m20, m00); ez = 0;
				}
				else
				{
					ex = Math.Asin(sx); ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11);
				}
				return new Vector3(Deg360(ex), Deg360(ey), Deg360(ez));
			}
			set { this = Euler(value); }
		}

		static float Deg360(double rad)
		{
			float d = (float)(rad * (180.0 / Math.PI));
			d = d % 360f;
			if (d < 0f) d += 360f;
			if (d >= 360f) d -= 360f;
			return d == 0f ? 0f : d;
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			if (n <= 0f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion l, Quaternion r)
		{
			return new Quaternion(
				l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
				l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
				l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
				l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
		public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
