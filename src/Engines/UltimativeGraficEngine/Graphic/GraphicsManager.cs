using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Threading;
using UseFullFunctions.Misc;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic
{
	/// <summary>
	/// Represent an third-Party-Graphicsengine (GDI,GDI+,OpenGL,OpenTK,XNA)
	/// </summary>
	public abstract class GraphicsManager : Disposable
	{
		/// <summary>
		/// Intervall of DisposeWorker checks DisposeList
		/// </summary>
		public const int DisposeWorkerInterval = 5000;
		/// <summary>
		/// Time a object can be unused, before it will disposed
		/// </summary>
		public const int DisposeWorkerObjectLiveTime = 10000;
		/// <summary>
		/// the timerobject
		/// </summary>
		private System.Threading.Timer timer;

		/// <summary>
		/// the name (similar to versionnumbers on Computergames) of the GraphicsEngine
		/// </summary>
		public string GraphicsId { get; protected set; }

		/// <summary>
		/// Create an Transform object
		/// </summary>
		/// <param name="graphics">The Graphics this Transform belongs to</param>
		/// <returns>the Transform-Object</returns>
		public abstract Transform CreateTransform(Graphics graphics);
		/// <summary>
		/// Create an Clip object
		/// </summary>
		/// <param name="graphics">The Graphics this Clip belongs to</param>
		/// <returns>The Clip-Object</returns>
		public abstract Clip CreateClip(Graphics graphics);
		/// <summary>
		/// Create an Graphics object
		/// </summary>
		/// <param name="image">The Images this Graphics belongs to</param>
		/// <returns>the Graphics-Object</returns>
		public abstract Graphics CreateGraphics(Image image);
		/// <summary>
		/// Create an Font object
		/// </summary>
		/// <param name="name">the name of the font</param>
		/// <param name="height">the height of the font</param>
		/// <returns>the Font-Object</returns>
		public abstract Font CreateFont(string name, float height);
		/// <summary>
		/// Create an Generic-Font-Of-System object
		/// </summary>
		/// <param name="font">the type of Generic font</param>
		/// <param name="height">the hight of the font</param>
		/// <returns>the Font-Object</returns>
		public abstract Font CreateFont(Font.FontGenerics font, float height);
		/// <summary>
		/// Create an Brush-Object (Colored Transperancy)
		/// </summary>
		/// <param name="color">the color of the brush</param>
		/// <returns>the Brush-Object</returns>
		public abstract Brush CreateBrush(Color color);
		/// <summary>
		/// Create an Brush-Object that fills with an image (Texture)
		/// </summary>
		/// <param name="image">the image of the brush</param>
		/// <returns>the Brush-Object</returns>
		public abstract Brush CreateBrush(Image image);
		/// <summary>
		/// Create an Pen-Objekt (Line-Colors)
		/// </summary>
		/// <param name="color">The Color of the Pen</param>
		/// <param name="width">The width of the Pen</param>
		/// <returns>the Pen-Object</returns>
		public abstract Pen CreatePen(Color color, float width);
		/// <summary>
		/// Create An Graphic-Object (cutted Bitmap,also without Hueshift)
		/// </summary>
		/// <param name="filepath">The file name</param>
		/// <returns>the Graphics-Object</returns>
		public abstract Image CreateImage(string filepath);
		/// <summary>
		/// Create an Image-Object
		/// </summary>
		/// <param name="image">the Bitmap - Instance will be dispose when the <see cref="Image"/> will be disposed</param>
		/// <returns>the Image-Object</returns>
		public abstract Image CreateImage(System.Drawing.Image image);
		/// <summary>
		/// Create an Display-Object
		/// </summary>
		/// <param name="options">the options of the Display-Object</param>
		/// <returns>the Display-Object</returns>
		public abstract Display CreateDisplay(DisplayOptions options);

		/// <summary>
		/// The List for the DisposeWorker
		/// </summary>
		private List<IDisposable> DisposingList;
		/// <summary>
		/// Contain the count of Registered objects in DisposeWorker
		/// </summary>
		public int DisposeWorkerItems
		{
			get
			{
				return this.DisposingList.Count;
			}
		}
		/// <summary>
		/// Analysis the Type of the Items inside the DisposeWorker-List
		/// </summary>
		public Dictionary<string, int> DisposeWorkerItemAnalysis
		{
			get
			{
				Dictionary<string, int> dic = new Dictionary<string, int>();
				lock (this.LockObject)
				{
					for (int i = 0; i < this.DisposingList.Count; i++)
					{
						string name = this.DisposingList[i].GetType().FullName;
						if (dic.ContainsKey(name))
						{
							dic[name]++;
						}
						else
							dic.Add(name, 1);
					}
				}
				return dic;
			}
		}

		/// <summary>
		/// Containst The Analysis of the Items inside the DisposeWorker-List as an String
		/// </summary>
		public string DisposeWorkerItemAnalysisString
		{
			get
			{
				Dictionary<string, int> analysis = this.DisposeWorkerItemAnalysis;
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < analysis.Count; i++)
					sb.AppendFormat("{0}: {1}\r\n", analysis.ElementAt(i).Key, analysis.ElementAt(i).Value);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Registers an Item for the disposer
		/// </summary>
		/// <param name="disposeable">The Object to Dispose on DisposeWorker</param>
		public void DisposeWorkerAdd(IDisposable disposeable)
		{
			// The list is also read by the timer thread, so adding and removing items must go
			// through LockObject.
			lock (this.LockObject)
			{
				this.DisposingList.Add(disposeable);
			}
		}
		/// <summary>
		/// Removes an Item for the disposer (which will NOT be disposed)
		/// </summary>
		/// <param name="disposeable">the object to remove</param>
		public void DisposeWorkerRemove(IDisposable disposeable)
		{
			lock (LockObject)
			{
				this.DisposingList.Remove(disposeable);
			}
		}

		/// <summary>
		/// whether the graphics-engine is disposing or disposed
		/// </summary>
		public bool IsDisposing { get; private set; }

		/// <summary>
		/// Create an GraphicsManager
		/// </summary>
		public GraphicsManager()
		{
			DisposingList = new List<IDisposable>();
		}

		private Object LockObject = new Object();

		/// <summary>
		/// Dispose the Engine and all registered objects
		/// </summary>
		public override void Dispose()
		{
			IsDisposing = true;
			// Disposes every registered object, not only GraphicElements, and does so without
			// taking the lock.
			for (int i = 0; i < this.DisposingList.Count; i++)
				this.DisposingList[i].Dispose();
			DisposingList.Clear();
			base.Dispose();
			IsDisposing = false;
		}

		/// <summary>
		/// Start the DisposeWorker
		/// </summary>
		internal void DisposeWorkerStart()
		{
			// The first check runs 5000 ms after start and every 5000 ms afterwards, on a
			// thread-pool thread.
			timer = new Timer(ExecuteDisposeWorkerTask, null, DisposeWorkerInterval, DisposeWorkerInterval);
		}
		/// <summary>
		/// Stop the DisposeService
		/// </summary>
		internal void DisposeWorkerStop()
		{
			// Only pauses the callback; the timer itself is not disposed and a check already
			// running still finishes. Without Render.AutoDispose the timer was never started.
			this.timer?.Change(Timeout.Infinite, Timeout.Infinite);
		}


		/// <summary>
		/// Fix a Object, that it's not disposed by the DisposeWorker
		/// </summary>
		/// <param name="element">The object to fix</param>
		/// <param name="fix">whether fix it or unfix it</param>
		public void DisposeWorkerFix(GraphicElement element, bool fix)
		{
			element.Fixed = fix;
		}

		/// <summary>
		/// Marks the element as used now, which delays its disposing by the DisposeWorker
		/// </summary>
		/// <param name="element">the element which is waiting</param>
		public void DisposeWorkerWait(GraphicElement element)
		{
			// TickCount is in milliseconds and wraps around after about 24.9 days; the lifetime
			// check below takes the difference, which stays right across the wrap.
			element.LastUsed = Environment.TickCount;
		}

		/// <summary>
		/// The Method witch disposes unused registered objects
		/// </summary>
		/// <param name="obj"></param>
		private void ExecuteDisposeWorkerTask(object obj)
		{
			// Count is read without the lock, so the bounds are checked again inside it because
			// the list can shrink in the meantime.
			for (int i = 0; i < this.DisposingList.Count; i++)
			{

				GraphicElement item = null;
				lock (LockObject)
				{
					if (i >= this.DisposingList.Count)
						continue;
					if (!(this.DisposingList[i] is GraphicElement))
						continue;
					item = this.DisposingList[i] as GraphicElement;
				}

				// Fixed elements and elements that do not allow automatic disposal are never freed
				// here.
				if (!item.AutoDispose || item.Fixed)
				{
					continue;
				}
				// Example: last used at tick 1000 means the element is freed on the first check
				// after tick 11000.
				if (Environment.TickCount - item.LastUsed > DisposeWorkerObjectLiveTime)
				{
					// Reset blocks waiters on DisposerEvent during teardown, and WaitOne holds off
					// disposal until ResetEvent is signalled. Dispose takes the element out of the
					// list.
					item.DisposerEvent.Reset();
					// Wait for Dynamic-Method end
					item.ResetEvent.WaitOne();
					item.Dispose();
					item.DisposerEvent.Set();
				}
			}
		}
	}
}
