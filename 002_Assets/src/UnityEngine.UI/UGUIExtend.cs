/*
 * Unity UI extensions that swap Image materials for gray, edge-glow and blur shaders, add pointer
 * listeners with an optional click sound, set alpha across a hierarchy, and change a
 * RectTransform's anchors or pivot without moving it. The gray, bool edge-glow and blur-mask
 * materials are built lazily and cached in static fields shared by all images; passing false
 * assigns null to restore the default material.
 */
using DalveTec.Audio;

namespace UnityEngine.UI {
	public static class UGUIExtend
	{
		/// <summary>
		/// Shared by both SetGray overloads and by Button.SetEnable; Unity's bool check also
		/// rebuilds it if the material was destroyed.
		/// </summary>
		private static Material s_grayMaterial = null;
		public static void SetGray(this Image img, bool gray = true)
		{
			if (!s_grayMaterial)
			{
				s_grayMaterial = LoadGrayMaterial();
			}
			img.material = gray ? s_grayMaterial : null;
		}

		public static void SetGray(this RawImage img, bool gray = true)
		{
			if (!s_grayMaterial)
			{
				s_grayMaterial = LoadGrayMaterial();
			}
			img.material = gray ? s_grayMaterial : null;
		}

		/// <summary>
		/// Zero alpha clears the material. Otherwise a new material is made on each call, so every
		/// image gets its own _EdgeColor.
		/// </summary>
		public static void EdgeGlow(this Image img, Color color)
		{
			if (color.a == 0)
			{
				img.material = null;
				return;
			}

			img.material = GetEdgeGlowMaterial();
			img.material.SetColor("_EdgeColor", color);
		}

		private static Material s_edgeGlowMaterial = null;
		/// <summary>
		/// Unlike the color overload, this overload shares one cached material across all images,
		/// and no code here sets its _EdgeColor.
		/// </summary>
		public static void EdgeGlow(this Image img, bool glow = true)
		{
			if (s_edgeGlowMaterial == null)
			{
				s_edgeGlowMaterial = GetEdgeGlowMaterial();
			}

			img.material = glow ? s_edgeGlowMaterial : null;
		}

		private static Material s_blurMaskMaterial = null;
		public static void SetBlurMask(this Image img, bool blur = true)
		{
			if (blur)
			{
				if (s_blurMaskMaterial == null)
				{
					// Built once with size 3.5, distortion 10 and a white tint, so all blur-masked
					// images share these settings.
					s_blurMaskMaterial = GetGlassBlurMaterial(3.5f, 10f, Color.white);
				}
				img.material = s_blurMaskMaterial;
			}
			else
			{
				img.material = null;
			}
		}

		/// <summary>
		/// Creates a new material on every call, so images with different strengths never share
		/// one.
		/// </summary>
		public static void SetBlur(this Image img,float strength) 
		{
			Material material = new Material(Shader.Find("DalveTec/UIBlur"));
			material.SetFloat("_Strength", strength);
			img.material = material;
		}

		/// <summary>
		/// Makes a Graphic a raycast target so it can receive pointer events, then registers the
		/// handler through UIListener. For ClickListener it also hooks up a UISfx sound if one is
		/// present.
		/// </summary>
		public static void AddListener<T>(this Component comp, UIListener.UIPointerEventHandler handle) where T : UIListener, UnityEngine.EventSystems.IEventSystemHandler
		{
			var graphic = comp as Graphic;
			if (graphic != null)
			{
				graphic.raycastTarget = true;
			}

			UIListener.AddListener<T>(comp, handle);
			if (typeof(T) == typeof(ClickListener))
			{
				var uisfxComp = comp.GetComponent<UISfx>();
				if (uisfxComp != null)
				{
					// Each call subscribes PlaySfx again, so several click handlers on one object
					// subscribe the sound that many times.
					comp.GetComponent<ClickListener>().OnVoidTrigger += uisfxComp.PlaySfx;
				}
			}
		}

		public static void AddListener<T>(this Component comp, UIListener.UIVoidEventHandler handle) where T : UIListener, UnityEngine.EventSystems.IEventSystemHandler
		{
			var graphic = comp as Graphic;
			if (graphic != null)
			{
				graphic.raycastTarget = true;
			}

			UIListener.AddListener<T>(comp, handle);
			if (typeof(T) == typeof(ClickListener))
			{
				var uisfxComp = comp.GetComponent<UISfx>();
				if (uisfxComp != null)
				{
					comp.GetComponent<ClickListener>().OnVoidTrigger += uisfxComp.PlaySfx;
				}
			}
		}

		public static void AddClickListener(this Component comp, UIListener.UIPointerEventHandler handle)
		{
			comp.AddListener<ClickListener>(handle);
		}

		public static void AddClickListener(this Component comp, UIListener.UIVoidEventHandler handle)
		{
			comp.AddListener<ClickListener>(handle);
		}

		public static void Alpha(this Graphic graphic, float alpha)
		{
			var color = graphic.color;
			color.a = alpha;
			graphic.color = color;

			// GetComponentsInChildren includes this graphic itself and skips inactive children, so
			// inactive children keep their alpha.
			var children = graphic.GetComponentsInChildren<Graphic>();
			foreach (var child in children)
			{
				color = child.color;
				color.a = alpha;
				child.color = color;
			}
		}

		/// <summary>
		/// A RectTransform has no color, so only the Graphics on it and its active descendants
		/// change.
		/// </summary>
		public static void Alpha(this RectTransform rt, float alpha)
		{
			var graphics = rt.GetComponentsInChildren<Graphic>();
			foreach (var graphic in graphics)
			{
				Color color = graphic.color;
				color.a = alpha;
				graphic.color = color;
			}
		}

		/// <summary>
		/// Sets raycasts on the target graphic and grays it when it is an Image. interactable is
		/// left unchanged, and enabling sets that Image's material to null.
		/// </summary>
		public static void SetEnable(this Button btn, bool enable)
		{
			btn.targetGraphic.raycastTarget = enable;
			if (btn.targetGraphic is Image)
			{
				((Image)btn.targetGraphic).SetGray(!enable);
			}
		}

		private static Material LoadGrayMaterial()
		{
			return new Material(Shader.Find("DalveTec/UIGray"));
		}

		private static Material GetEdgeGlowMaterial()
		{
			return new Material(Shader.Find("DalveTec/EdgeGlow"));
		}

		private static Material GetGlassBlurMaterial(float size, float distortion, Color color)
		{
			Material material = new Material(Shader.Find("DalveTec/UIBlurMask"));
			material.SetFloat("_Size", size);
			material.SetFloat("_BumpAmt", distortion);
			material.SetColor("_Color", color);
			return material;
		}

		/// <summary>
		/// 把锚点设置为到指定的起始位置，并且保持当前的位置不变
		/// </summary>
		/// 
		/// <param name="rect"></param>
		/// <param name="anchorMin">左下角的锚点</param>
		/// <param name="anchorMax">右上角的锚点</param>
		public static void SetAnchorAndStayPosition(this RectTransform rect, Vector2 anchorMin, Vector2 anchorMax)
		{
			if (rect == null)
			{
				return;
			}

			// Without a RectTransform parent, only anchorMin is set and the position is left
			// alone.
			var parentRt = rect.parent as RectTransform;
			if (parentRt == null)
			{
				rect.anchorMin = anchorMin;
				return;
			}

			//计算之前和之后的锚点的差值
			Vector2 prevAnchorCenter = (anchorMin + anchorMax) / 2;
			// prevAnchorCenter is the center of the new anchors. For example, in a 200x100 parent,
			// moving point anchors from (0,0) to (0.5,0.5) gives deltaAnchor (-0.5,-0.5) and delta
			// (-100,-50), which cancels the anchor's shift of 100,50.
			Vector2 curAnchorCenter = (rect.anchorMin + rect.anchorMax) / 2;
			var deltaAnchor = curAnchorCenter - prevAnchorCenter;

			//根据差值计算位置的增量
			Vector2 delta = new Vector2(parentRt.rect.size.x * deltaAnchor.x, parentRt.rect.size.y * deltaAnchor.y);

			//设置新的锚点
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.anchoredPosition += delta;
		}

		/// <summary>
		/// 设置RectTransfom锚点，保持中心点不变
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="pivot"></param>
		public static void SetPivotAndStayPosition(this RectTransform rect, Vector2 pivot)
		{
			if (rect == null)
			{
				return;
			}

			//设置锚点之前的锚点位置关系
			Vector2 oldPivot = rect.pivot;
			//设置的位置改变值
			Vector2 deltaPivot = oldPivot - pivot;
			
			// For example, a 100x50 rect going from pivot (0.5,0.5) to (0,0) gives delta (50,25).
			// anchoredPosition then drops by (50,25), and the pivot sits at the old bottom-left
			// corner.
			Vector2 delta = new Vector2(rect.rect.size.x * deltaPivot.x, rect.rect.size.y * deltaPivot.y);

			rect.pivot = pivot;
			rect.anchoredPosition -= delta;
		}
	}
}
