/*
 * Models a free-form curve as an ordered list of editable key points, where each point also
 * defines the shape of the segment that ends at it. FreeParamsKeyPoint stores a point's values,
 * keeps X between its neighbours and raises change notifications. Every edit reaches the parent's
 * CurveUpdate, which has a reentry guard. GetKeyPoints turns the editable points into KeyPoint
 * records, deriving values that some line types don't store and building cubic or sine segment
 * parameters. GetDimension walks those records for a bounding box. The binary Save/Load and the
 * 20-byte-per-point WriteData/ReadData routines round-trip the list, and AddLeft, AddRight and
 * Remove renumber IDs afterwards because Prev and Next use the ID as a list index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

using Draverio.DALVATO.Curves;

namespace Draverio.DALVATO.Frees
{
	//自由曲线參數
	public class FreeParams : DALVATOParams
	{
		/// <summary>
		/// Shared, selectable line types; the first entry, Line, is the default type of every new
		/// FreeParamsKeyPoint and the fallback in ReadData_KeyPoint.
		/// </summary>
		public static List<LineType> _G_LineType = new List<LineType>()
		{
			new LineType(Enum_LineType.Line),
			new LineType(Enum_LineType.Polygen2),
			new LineType(Enum_LineType.Polygen3),
			new LineType(Enum_LineType.Sin),
		};
		private ObservableCollection<FreeParamsKeyPoint> keypoints;
		/// <summary>
		/// Cleared while IvCurveUpdated runs, so property sets made by listeners during the update
		/// return early instead of nesting another update.
		/// </summary>
		private bool cancurveupdate = true;
		public FreeParams()
		{
			// Default curve type of the whole set; GetPoint passes it into its temporary
			// KeyPoints.
			curvetype = Enum_LineType.Polygen3;
			// The list must exist before the points are set up: their X setter clamps against the
			// neighbours it finds in it, and the second point needs the first one already added.
			keypoints = new ObservableCollection<FreeParamsKeyPoint>();
			keypoints.Add(new FreeParamsKeyPoint(this) { ID = 0, X = 0, Y = 0, K = 1 });
			// The second point's ID is set before X, so its X setter finds the first point as Prev
			// (X becomes at least 1) and no Next, because the list holds one point at that moment.
			keypoints.Add(new FreeParamsKeyPoint(this) { ID = 1, X = 1000000, Y = 1000000, K = 1 });
		}

		//關鍵點
		public IList<FreeParamsKeyPoint> KeyPoints => keypoints;
		public IList<LineType> LineTypeList => _G_LineType;

		public override IList<KeyPoint> GetKeyPoints()
		{
			List<KeyPoint> rlist = new List<KeyPoint>();
			KeyPoint prev = null;
			foreach (FreeParamsKeyPoint p in keypoints)
			{
				// X and Y are truncated to int here, e.g. 12.9 becomes 12, so derived values below
				// work on whole coordinates.
				KeyPoint temp = new KeyPoint(Enum_KeyPoint.Free, (int)p.X, (int)p.Y, p.K, p.LineType.E, CurveResolution);
				switch (temp.LineType)
				{
				case Enum_LineType.Line:
					if (prev != null)
					{
						// A Line segment continues the previous slope, and its stored Y is
						// ignored: prev at (0,0) with K=1 and X=500 gives Y=500.
						temp.K = prev.K;
						temp.Y = (int)(prev.Y + temp.K * (temp.X - prev.X));
						temp.Resolution = 2;
					}
					break;
				case Enum_LineType.Polygen2:
					if (prev != null)
					{
						// For Polygen2 the end slope is 2*chord − start slope, so the two end
						// slopes average to the chord slope: prev (0,0) K=1, this (100,300) gives
						// k0=3, k2=5.
						double k0 = (double)(temp.Y - prev.Y) / (temp.X - prev.X);
						double k1 = prev.K;
						double k2 = k1 + (k0 - k1) * 2;
						temp.K = k2;
						temp.Resolution = p.Resolution;
					}
					break;
				case Enum_LineType.Polygen3:
				case Enum_LineType.Exp:
					if (prev != null)
					{
						// GetDimension and GetPoint evaluate these cubic parameters as
						// A3·x³+A2·x²+A1·x+A0 in absolute X.
						temp.Poly3 = new Polygon3Params(prev, temp);
						temp.Resolution = p.Resolution;
					}
					break;
				case Enum_LineType.Sin:
					if (prev != null)
					{
						temp.Sin = new SinParams(prev, temp);
						temp.Resolution = p.Resolution;
					}
					break;
				}
				// The first point only starts the curve, so its resolution is forced to 0 whatever
				// is stored.
				if (prev == null)
				{
					temp.Resolution = 0;
				}
				rlist.Add(temp);
				// The derived record, not the raw point, becomes prev, so a chain such as Line
				// after Line builds on derived Y and K.
				prev = temp;
			}
			return rlist;
		}
		public override ITECAMParams Create()
		{
			return new FreeParams();
		}
		/// <summary>
		/// The box starts at (0,0)-(100,100) and only grows; x0 is never changed. Each segment adds
		/// its key point values plus any turning point strictly inside it.
		/// </summary>
		public override void GetDimension(out double x0, out double x1, out double y0, out double y1)
		{
			x0 = 0;
			y0 = 0;
			x1 = 100;
			y1 = 100;
			IList<KeyPoint> kps = GetKeyPoints();
			KeyPoint prev = null;

			foreach (KeyPoint temp in kps)
			{
				x1 = Math.Max(x1, temp.X);
				y0 = Math.Min(y0, temp.Y);
				y1 = Math.Max(y1, temp.Y);
				
				//自由多項式·次數2
				if (prev != null && temp.LineType == Enum_LineType.Polygen2)
				{
					double k0 = prev.K;
					double k1 = temp.K;

					//斜率有正有負
					if (k0 < 0 ^ k1 < 0)
					{
						// Worked case: k0=2, k1=−2 over X 0..100 gives dx=0.5, px=50, and
						// py=prev.Y+50, the area under the slope falling from 2 to 0.
						double dx = Math.Abs(k0) / Math.Abs(k0 - k1);
						double px = prev.X + (temp.X - prev.X) * dx;
						double py = prev.Y + (k0 / 2 * (px - prev.X));
						y0 = Math.Min(y0, py);
						y1 = Math.Max(y1, py);
					}
				}

				//自由多項式·次數3
				if (prev != null)
				{
					if (temp.LineType == Enum_LineType.Polygen3 || temp.LineType == Enum_LineType.Exp)
					{
						Polygon3Params p = temp.Poly3;
						if (p != null)
						{
							// These are the coefficients of the derivative 3A3·x²+2A2·x+A1. Its
							// real roots are the cubic's turning points. When A3 is 0, the roots
							// come out infinite or NaN and fail both range tests.
							double mA3 = 3 * p.A3;
							double mA2 = 2 * p.A2;
							double mA1 = p.A1;
							double delta = mA2 * mA2 - 4 * mA3 * mA1;
							if (delta >= 0)
							{
								double sdelta = Math.Sqrt(delta);
								double x2 = (-mA2 - sdelta) / (2 * mA3);
								double x3 = (-mA2 + sdelta) / (2 * mA3);
								if (x2 > prev.X && x2 < temp.X)
								{
									double y2 = x2 * x2 * x2 * p.A3 + x2 * x2 * p.A2 + x2 * p.A1 + p.A0;
									y0 = Math.Min(y0, y2);
									y1 = Math.Max(y1, y2);
								}
								if (x3 > prev.X && x3 < temp.X)
								{
									double y3 = x3 * x3 * x3 * p.A3 + x3 * x3 * p.A2 + x3 * p.A1 + p.A0;
									y0 = Math.Min(y0, y3);
									y1 = Math.Max(y1, y3);
								}
							}
						}
					}
				}


				//自由多項式·Sin函數
				if (prev != null && temp.LineType == Enum_LineType.Sin)
				{
					SinParams sp = temp.Sin;
					if (sp != null)
					{
						//採點範圍
						SinCurveParams sp0 = sp.GetSin(prev.X);
						SinCurveParams sp1 = sp.GetSin(temp.X);
						if (sp0 != null)
						{
							double sx0 = prev.X;
							double sx1 = sp.GetMiddleX();
							GetSinDimension(sp0, sx0, sx1, ref y0, ref y1);
						}
						if (sp1 != null)
						{
							double sx0 = sp.GetMiddleX();
							double sx1 = temp.X;
							GetSinDimension(sp1, sx0, sx1, ref y0, ref y1);
						}
						//採點中間點
						if (sp0 != null && sp1 != null)
						{
							double sm = sp.GetMiddleX();
							double sy = sp.GetMove(sm);
							y0 = Math.Min(y0, sy);
							y1 = Math.Max(y1, sy);
						}
					}
				}

				prev = temp;
			}
		}
		/// <summary>
		/// Takes one solution xm from Asin(−A/F), shifts it by steps of π/W into [x0,x1], then
		/// widens y0/y1 with GetMove at xm and at every π/W step on either side within range.
		/// Example with positive W: xt=10, x0=0, x1=25, xm=−3 moves to 7, and 7 and 17 are
		/// evaluated.
		/// </summary>
		protected void GetSinDimension(SinCurveParams sin, double x0, double x1, ref double y0, ref double y1)
		{
			//f(x) = A * sin( U + W * x);

			//求f(x) = 0來的交點嘗試
			double sinvalue = -sin.A / sin.F;
			// NaN arises, for instance, when A and F are both zero; F=0 with A nonzero gives an
			// infinity, which the next test rejects.
			if (double.IsNaN(sinvalue))//sinvalue不是實數
			{
				return;
			}
			if (Math.Abs(sinvalue) > 1.0)//不存在有效的交點
			{
				return;
			}
			double xm = Math.Asin(sinvalue) / sin.W + sin.U;//交點計算
			double xt = Math.PI / sin.W;
			if (double.IsNaN(xm))//交點不是實數
			{
				return;
			}
			if (double.IsNaN(xt))//週期不是實數(W=0)
			{
				return;
			}
			while (xm < x0)
			{
				xm += xt;
			}
			while (xm > x1)
			{
				xm -= xt;
			}
			// The loops can still leave xm outside when the range is shorter than one step: x0=0,
			// x1=5, xt=10, xm=−3 → 7 → −3, so nothing is added.
			if (xm < x0)
			{
				return;
			}
			if (xm > x1)
			{
				return;
			}
			//有交點在x0,x1之間時
			double xmy = sin.GetMove(xm);
			y0 = Math.Min(y0, xmy);
			y1 = Math.Max(y1, xmy);
			for (double xp = xm - xt; xp >= x0; xp -= xt)
			{
				double xpy = sin.GetMove(xp);
				y0 = Math.Min(y0, xpy);
				y1 = Math.Max(y1, xpy);
			}
			for (double xp = xm + xt; xp <= x1; xp += xt)
			{
				double xnpy = sin.GetMove(xp);
				y0 = Math.Min(y0, xnpy);
				y1 = Math.Max(y1, xnpy);
			}
		}

		/// <summary>
		/// Copies are new points owned by this set, so their Prev/Next, notifications and
		/// CurveUpdate calls refer here. Each point's ID is set before X and the point is added
		/// only afterwards, so its X clamps only against the point added before it.
		/// </summary>
		public override void Load(ITECAMParams _that)
		{
			base.Load(_that);
			if (_that is FreeParams)
			{
				FreeParams that = (FreeParams)_that;

				keypoints.Clear();
				foreach (FreeParamsKeyPoint p in that.KeyPoints)
				{
					var point = new FreeParamsKeyPoint(this);
					point.ID = p.ID;
					point.X = p.X;
					point.Y = p.Y;
					point.K = p.K;
					point.Resolution = p.Resolution;
					point.LineType = p.LineType;
					keypoints.Add(point);
				}
			}
		}
		/// <summary>
		/// Record order: count, then per point ID, X, Y, K, Resolution and line-type value.
		/// Load(BinaryReader) reads the same order after base.Load, so both sides must change
		/// together.
		/// </summary>
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			bw.Write(keypoints.Count());
			foreach (FreeParamsKeyPoint kp in keypoints)
			{
				bw.Write(kp.ID);
				bw.Write(kp.X);
				bw.Write(kp.Y);
				bw.Write(kp.K);
				bw.Write(kp.Resolution);
				bw.Write((int)kp.LineType.E);
			}
		}
		public override void Load(BinaryReader br)
		{
			base.Load(br);
			int len = br.ReadInt32();
			keypoints.Clear();
			while (len-- > 0)
			{
				FreeParamsKeyPoint kp = new FreeParamsKeyPoint(this);
				kp.ID = br.ReadInt32();
				kp.X = br.ReadDouble();
				kp.Y = br.ReadDouble();
				kp.K = br.ReadDouble();
				kp.Resolution = br.ReadInt32();
				Enum_LineType _enumlinetype = (Enum_LineType)br.ReadInt32();
				// Yields null when no list entry carries the stored value.
				kp.LineType = LineTypeList.FirstOrDefault(_linetype => _linetype.E == _enumlinetype);
				keypoints.Add(kp);
			}
		}

		//曲線更新
		internal void CurveUpdate()
		{
			if (!cancurveupdate)
			{
				return;
			}
			cancurveupdate = false;
			IvCurveUpdated();
			cancurveupdate = true;
		}
		//取得兩點的中間
		public FreeParamsKeyPoint GetMiddle(FreeParamsKeyPoint p0, FreeParamsKeyPoint p1)
		{
			// Midpoint in X only, e.g. 0 and 1000000 give 500000; Y and K come from the segment
			// shape.
			return GetPoint(p0, p1, (p0.X + p1.X) / 2);
		}
		//取得xm上的x點
		public FreeParamsKeyPoint GetPoint(FreeParamsKeyPoint p0, FreeParamsKeyPoint p1, double xm)
		{
			// CalcY/CalcK are used so Line and Polygen2 ends contribute their derived values. The
			// segment's shape comes from p1, since a segment belongs to its end point.
			KeyPoint kp0 = new KeyPoint(Enum_KeyPoint.Free, (int)p0.X, (int)p0.CalcY, p0.CalcK, this.CurveType, this.CurveResolution);
			KeyPoint kp1 = new KeyPoint(Enum_KeyPoint.Free, (int)p1.X, (int)p1.CalcY, p1.CalcK, this.CurveType, this.CurveResolution);
			double xk = 0;
			double xy = 0;
			Enum_LineType _linetype = p1.LineType.E;
			switch (_linetype)
			{
			case Enum_LineType.Polygen2:
				// Polygen2: slope is interpolated linearly and Y grows by the mean slope: K 1→5
				// over X 0..100 at xm=50 gives xk=3, xy=Y0+100.
				xk = kp0.K + (kp1.K - kp0.K) * (xm - kp0.X) / (kp1.X - kp0.X);
				xy = kp0.Y + (xk + kp0.K) / 2 * (xm - p0.X);
				break;
			case Enum_LineType.Exp:
			case Enum_LineType.Polygen3:
				Polygon3Params poly3 = new Polygon3Params(kp0, kp1);
				xy = xm * xm * xm * poly3.A3 + xm * xm * poly3.A2 + xm * poly3.A1 + poly3.A0;
				xk = xm * xm * 3 * poly3.A3 + xm * 2 * poly3.A2 + poly3.A1;
				break;
			case Enum_LineType.Sin:
				SinParams sin = new SinParams(kp0, kp1);
				xy = sin.GetMove(xm);
				xk = sin.GetVelocity(xm);
				break;
			default:
				// Line and any other type: straight interpolation between the two Y values,
				// keeping the first point's slope.
				xy = kp0.Y + (kp1.Y - kp0.Y) * (xm - kp0.X) / (kp1.X - kp0.X);
				xk = kp0.K;
				break;
			}
			FreeParamsKeyPoint rp = new FreeParamsKeyPoint(this);
			// rp is not in the list and keeps ID 0, so without this its X setter would clamp
			// against KeyPoints[1], which is not its neighbour.
			rp.IsFreeEdit = true;
			rp.X = xm;
			rp.Y = xy;
			rp.K = xk;
			rp.LineType = p1.LineType;
			rp.IsFreeEdit = false;
			return rp;
		}
		//編號重製
		public void UpdateKeyPointIds()
		{
			// IDs must equal list positions, because Prev, Next, AddLeft and AddRight index the
			// list by ID.
			for (int i = 0; i < keypoints.Count(); i++)
			{
				keypoints[i].ID = i;
			}
		}
		//在左側增加關鍵點
		public void AddLeft(FreeParamsKeyPoint p)
		{
			// Needs p.ID > 0; the view enables this only then.
			FreeParamsKeyPoint p0 = keypoints[p.ID - 1];
			FreeParamsKeyPoint p1 = p;
			FreeParamsKeyPoint pm = GetMiddle(p0, p1);
			// Inserting at p1.ID places the midpoint just before p1: with points 0,1,2, AddLeft on
			// point 2 inserts at index 2.
			keypoints.Insert(p1.ID, pm);
			UpdateKeyPointIds();
			IvCurveUpdated();
		}
		//在右側增加關鍵點
		public void AddRight(FreeParamsKeyPoint p)
		{
			FreeParamsKeyPoint p0 = p;
			// Needs a point after p; the view enables this only then.
			FreeParamsKeyPoint p1 = keypoints[p.ID + 1];
			FreeParamsKeyPoint pm = GetMiddle(p0, p1);
			keypoints.Insert(p1.ID, pm);
			UpdateKeyPointIds();
			IvCurveUpdated();
		}
		//刪除關鍵點
		public void Remove(FreeParamsKeyPoint p)
		{
			keypoints.Remove(p);
			UpdateKeyPointIds();
			IvCurveUpdated();
		}

		/// <summary>
		/// Stores yrmov as a float at byte offset 28 of data, then returns whatever the base writer
		/// returns.
		/// </summary>
		public override int WritePara_KeyPoint(byte[] data, IList<KeyPoint> kps)
		{
			unsafe
			{
				fixed (byte* ptr = &data[0])
				{
					*(float*)(ptr + 28) = (float)yrmov;
				}
				return base.WritePara_KeyPoint(data, kps);
			}
		}
		/// <summary>
		/// Each point fills a 20-byte record: X and Y at 0 and 4 (float when IsMM, else int), line
		/// type int at 8, K float at 12, resolution int at 16. data must hold 20·count bytes.
		/// </summary>
		public override int WriteData_KeyPoint(byte[] data, IList<KeyPoint> kps)
		{
			unsafe
			{
				for (int i = 0; i < kps.Count(); i++)
				{
					fixed (byte *ptr = &data[20 * i])
					{
						KeyPoint k = kps[i];
						if (IsMM)
						{
							*(float *)(ptr + 00) = (float)k.X;
							*(float *)(ptr + 04) = (float)k.Y;
						}
						else
						{
							*(int *)(ptr + 00) = (int)k.X;
							*(int *)(ptr + 04) = (int)k.Y;
						}
						*(int *)(ptr + 08) = (int)k.LineType;
						*(float *)(ptr + 12) = (float)k.K;
						*(int *)(ptr + 16) = k.Resolution;
					}
				}
				//高低字節調換(Big Endian & Little Endian)
				for (int i = 0; i < data.Length; i += 2)
				{
					// Swaps every adjacent byte pair across the whole array, including bytes past
					// the written records.
					byte temp = data[i];
					data[i] = data[i + 1];
					data[i + 1] = temp;
				}
			}
			return 20 * kps.Count();
		}
		/// <summary>
		/// Counterpart of WritePara_KeyPoint: the float at offset 28 goes to YRMov after the base
		/// has read its part.
		/// </summary>
		public override void ReadPara_KeyPoint(byte[] data, int bytecount)
		{
			base.ReadPara_KeyPoint(data, bytecount);
			unsafe
			{
				fixed (byte *ptr = &data[0])
				{
					YRMov = *(float *)(ptr + 28);
				}
			}
		}
		/// <summary>
		/// Fills the existing points in place; the list's size is not changed, so records map to
		/// points by position.
		/// </summary>
		public override void ReadData_KeyPoint(byte[] data, int bytecount)
		{
			base.ReadData_KeyPoint(data, bytecount);
			unsafe
			{
				for (int i = 0; i < keypoints.Count(); i++)
				{
					fixed (byte *ptr = &data[20 * i])
					{
						FreeParamsKeyPoint k = keypoints[i];
						// The next point still has its old X, so the clamp is skipped.
						k.IsFreeEdit = true;
						if (IsMM)
						{
							k.X = *(float *)(ptr + 00);
							k.Y = *(float *)(ptr + 04);
						}
						else
						{
							k.X = *(int *)(ptr + 00);
							k.Y = *(int *)(ptr + 04);
						}
						k.IsFreeEdit = false;
						int _linetypevalue = *(int *)(ptr + 08);
						// An unknown value falls back to the first list entry, Line.
						k.LineType = LineTypeList.FirstOrDefault(_linetype => (int)_linetype.E == _linetypevalue) ?? LineTypeList.FirstOrDefault();
						k.K = *(float *)(ptr + 12);
						k.Resolution = *(int *)(ptr + 16);
					}
				}
			}
		}
	}
	//自由曲線模組·關鍵點
	public class FreeParamsKeyPoint : INotifyPropertyChanged
	{
		//變數
		private FreeParams parent;
		private int id;
		private double x;
		private double y;
		private double k;
		private int resolution;
		private LineType linetype;
		/// <summary>
		/// When true, the X setter skips the neighbour clamp.
		/// </summary>
		private bool isfreeedit;

		//建構式
		public FreeParamsKeyPoint(FreeParams _parent)
		{
			// The resolution field is set directly here, so the 4..1024 clamp in the setter is not
			// involved.
			parent = _parent;
			linetype = FreeParams._G_LineType.FirstOrDefault();
			resolution = 512;
			isfreeedit = false;
		}

		public FreeParams Parent => parent;
		/// <summary>
		/// Resolves the neighbour by ID, so it is correct only while IDs match list positions.
		/// </summary>
		public FreeParamsKeyPoint Prev
		{
			get
			{
				if (parent == null)
				{
					return null;
				}
				if (ID == 0)
				{
					return null;
				}
				return parent.KeyPoints[ID - 1];
			}
		}
		public FreeParamsKeyPoint Next
		{
			get
			{
				if (parent == null)
				{
					return null;
				}
				if (ID + 1 >= parent.KeyPoints.Count)
				{
					return null;
				}
				return parent.KeyPoints[ID + 1];
			}
		}
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				_SetID(value);
			}
		}
		public double X
		{
			get
			{
				return x;
			}
			set
			{
				_SetX(value);
			}
		}
		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				_SetY(value);
			}
		}
		public double K
		{
			get
			{
				return k;
			}
			set
			{
				_SetK(value);
			}
		}
		public int Resolution
		{
			get
			{
				return resolution;
			}
			set
			{
				_SetResolution(value);
			}
		}
		public LineType LineType
		{
			get
			{
				return linetype;
			}
			set
			{
				_SetLineType(value);
			}
		}
		public bool IsFreeEdit
		{
			get
			{
				return isfreeedit;
			}
			set
			{
				isfreeedit = value;
			}
		}

		/// <summary>
		/// A Line point takes its Y from the previous slope, so only the first point or non-Line
		/// points allow Y edits.
		/// </summary>
		public bool CanEditY
		{
			get
			{
				if (ID == 0)
				{
					return true;
				}
				if (LineType?.E == Enum_LineType.Line)
				{
					return false;
				}
				return true;
			}
		}
		/// <summary>
		/// Line and Polygen2 points derive K, so K is editable only on the first point or Polygen3,
		/// Sin and Exp points.
		/// </summary>
		public bool CanEditK
		{
			get
			{
				if (ID == 0)
				{
					return true;
				}
				if (LineType?.E == Enum_LineType.Polygen3 || LineType?.E == Enum_LineType.Sin || LineType?.E == Enum_LineType.Exp)
				{
					return true;
				}
				return false;
			}
		}
		public bool CanEditResolution
		{
			get
			{
				if (ID == 0)
				{
					return false;
				}
				if (LineType?.E == Enum_LineType.Line)
				{
					return false;
				}
				return true;
			}
		}
		/// <summary>
		/// Mirrors GetKeyPoints' Line rule recursively through Prev: Prev CalcY 10, CalcK 2, X
		/// distance 5 gives 20.
		/// </summary>
		public double CalcY
		{
			get
			{
				if (Prev == null)
				{
					return Y;
				}
				if (LineType?.E == Enum_LineType.Line)
				{
					return Prev.CalcY + (X - Prev.X) * Prev.CalcK;
				}
				return Y;
			}
			set
			{
				Y = value;
			}
		}
		public double CalcK
		{
			get
			{
				if (Prev == null)
				{
					return K;
				}
				if (LineType?.E == Enum_LineType.Line)
				{
					return Prev.CalcK;
				}
				if (LineType?.E == Enum_LineType.Polygen2)
				{
					// Same 2·chord − previous-slope rule as GetKeyPoints' Polygen2 case.
					return Prev.CalcK + (((Y - Prev.CalcY) / (X - Prev.X)) - Prev.CalcK) * 2;
				}
				return K;
			}
			set
			{
				K = value;
			}
		}
		/// <summary>
		/// Mirrors GetKeyPoints: 0 for the first point and 2 for Line.
		/// </summary>
		public int CalcResolution
		{
			get
			{
				if (ID == 0)
				{
					return 0;
				}
				if (LineType?.E == Enum_LineType.Line)
				{
					return 2;
				}
				return Resolution;
			}
			set
			{
				Resolution = value;
			}
		}

		//可能觸發事件的R/W
		protected void _SetID(int value)
		{
			id = value;
			IvProp("ID");
		}
		/// <summary>
		/// Keeps X at least 1 from each neighbour: with Prev.X 100 and Next.X 200, 50 becomes 101
		/// and 250 becomes 199; when neighbours are closer than 2, the Min applied last decides.
		/// </summary>
		protected void _SetX(double value)
		{
			if (!isfreeedit)
			{
				if (Prev != null)
				{
					value = Math.Max(value, Prev.X + 1);
				}
				if (Next != null)
				{
					value = Math.Min(value, Next.X - 1);
				}
			}
			x = value;
			IvProp("X");
			IvProp("CalcY");
			IvProp("CalcK");
			// Later points' CalcY and CalcK depend on this point through the Prev chain, so they
			// are notified too.
			IvNexts();
			parent?.CurveUpdate();
		}
		protected void _SetY(double value)
		{
			y = value;
			IvProp("Y");
			IvProp("CalcY");
			IvProp("CalcK");
			IvNexts();
			parent?.CurveUpdate();
		}
		protected void _SetK(double value)
		{
			k = value;
			IvProp("K");
			IvProp("CalcK");
			IvNexts();
			parent?.CurveUpdate();
		}
		protected void _SetResolution(int value)
		{
			// Clamped to 4..1024: 2 becomes 4 and 2000 becomes 1024.
			value = Math.Max(value, 4);
			value = Math.Min(value, 1024);
			resolution = value;
			IvProp("Resolution");
			IvProp("CalcResolution");
			parent?.CurveUpdate();
		}
		protected void _SetLineType(LineType value)
		{
			linetype = value;
			IvProp("LineType");
			IvProp("CanEditY");
			IvProp("CanEditK");
			IvProp("CanEditResolution");
			IvProp("CalcY");
			IvProp("CalcK");
			IvProp("CalcResolution");
			IvNexts();
			parent?.CurveUpdate();
		}

		//通知事件
		public event PropertyChangedEventHandler PropertyChanged;
		protected void IvProp(string propname)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propname));
		}
		protected void IvNexts()
		{
			// Walks every point after this one by index, using the parent's list.
			for (int i = ID + 1; i < parent.KeyPoints.Count(); i++)
			{
				FreeParamsKeyPoint nextpoint = parent.KeyPoints[i];
				nextpoint.IvProp("CalcY");
				nextpoint.IvProp("CalcK");
			}
		}
	}
}
