/*
 * Saves and restores a set of Unity UI and transform components, plus AudioClip, for the ES2 save
 * system. Each class is an ES2Type subclass whose base constructor names the Unity type it
 * handles. A component handler's Write emits property values one after another with no names or
 * tags, and its two-argument Read assigns them back in exactly that order, so the order and
 * element types in both methods make up the stored format and must change together. The
 * one-argument Read gets an instance from ES2Type.GetOrCreate and passes it to the two-argument
 * overload to fill. The AudioClip handler instead writes a field count and raw values, then
 * rebuilds a new clip from them.
 */
#pragma warning disable 219
#pragma warning disable 1591

using System;
using UnityEngine;
using ES2Internal;

/// <summary>
/// Stores 20 RectTransform values, anchor layout first and inherited Transform state after it;
/// several of them describe the same underlying state, so the order of assignment in Read decides
/// the final result.
/// </summary>
public class ES2UserType_UnityEngineRectTransform : ES2Type
{
	public ES2UserType_UnityEngineRectTransform() : base(typeof(UnityEngine.RectTransform))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.RectTransform data = (UnityEngine.RectTransform)obj;
		
		writer.Write<UnityEngine.Vector2>(data.anchorMin);
		writer.Write<UnityEngine.Vector2>(data.anchorMax);
		writer.Write<UnityEngine.Vector3>(data.anchoredPosition3D);
		writer.Write<UnityEngine.Vector2>(data.anchoredPosition);
		writer.Write<UnityEngine.Vector2>(data.sizeDelta);
		writer.Write<UnityEngine.Vector2>(data.pivot);
		writer.Write<UnityEngine.Vector2>(data.offsetMin);
		writer.Write<UnityEngine.Vector2>(data.offsetMax);
		writer.Write<UnityEngine.Vector3>(data.position);
		writer.Write<UnityEngine.Vector3>(data.localPosition);
		writer.Write<UnityEngine.Vector3>(data.eulerAngles);
		writer.Write<UnityEngine.Vector3>(data.localEulerAngles);
		writer.Write<UnityEngine.Vector3>(data.right);
		writer.Write<UnityEngine.Vector3>(data.up);
		writer.Write<UnityEngine.Vector3>(data.forward);
		writer.Write<UnityEngine.Quaternion>(data.rotation);
		writer.Write<UnityEngine.Quaternion>(data.localRotation);
		writer.Write<UnityEngine.Vector3>(data.localScale);
		writer.Write<bool>(data.hasChanged);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		// All field assignment happens in the two-argument overload, so a format change is made
		// there and in Write only; the same split holds for every component handler below.
		UnityEngine.RectTransform c = ES2Type.GetOrCreate<UnityEngine.RectTransform>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.RectTransform data = (UnityEngine.RectTransform)c;
		
		data.anchorMin = reader.Read<UnityEngine.Vector2>();
		data.anchorMax = reader.Read<UnityEngine.Vector2>();
		data.anchoredPosition3D = reader.Read<UnityEngine.Vector3>();
		// anchoredPosition overwrites the x and y just set through anchoredPosition3D and keeps
		// its z.
		data.anchoredPosition = reader.Read<UnityEngine.Vector2>();
		data.sizeDelta = reader.Read<UnityEngine.Vector2>();
		data.pivot = reader.Read<UnityEngine.Vector2>();
		// offsetMin and offsetMax are derived from position and size, so assigning them recomputes
		// the anchoredPosition and sizeDelta set above.
		data.offsetMin = reader.Read<UnityEngine.Vector2>();
		data.offsetMax = reader.Read<UnityEngine.Vector2>();
		data.position = reader.Read<UnityEngine.Vector3>();
		// localPosition is assigned after position, so the stored local value prevails.
		data.localPosition = reader.Read<UnityEngine.Vector3>();
		data.eulerAngles = reader.Read<UnityEngine.Vector3>();
		data.localEulerAngles = reader.Read<UnityEngine.Vector3>();
		data.right = reader.Read<UnityEngine.Vector3>();
		data.up = reader.Read<UnityEngine.Vector3>();
		data.forward = reader.Read<UnityEngine.Vector3>();
		// rotation, eulerAngles, localEulerAngles and the right, up and forward vectors all set
		// the same orientation; localRotation is assigned last, so its stored value is what
		// remains.
		data.rotation = reader.Read<UnityEngine.Quaternion>();
		data.localRotation = reader.Read<UnityEngine.Quaternion>();
		data.localScale = reader.Read<UnityEngine.Vector3>();
		// Restoring hasChanged after all the transform assignments replaces the true value those
		// assignments produce with the saved flag.
		data.hasChanged = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores 13 CanvasScaler values, keeping the settings of every scale mode and not only those of
/// the active uiScaleMode.
/// </summary>
public class ES2UserType_UnityEngineUICanvasScaler : ES2Type
{
	public ES2UserType_UnityEngineUICanvasScaler() : base(typeof(UnityEngine.UI.CanvasScaler))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.CanvasScaler data = (UnityEngine.UI.CanvasScaler)obj;
		
		writer.Write<UnityEngine.UI.CanvasScaler.ScaleMode>(data.uiScaleMode);
		writer.Write<System.Single>(data.referencePixelsPerUnit);
		writer.Write<System.Single>(data.scaleFactor);
		writer.Write<UnityEngine.Vector2>(data.referenceResolution);
		writer.Write<UnityEngine.UI.CanvasScaler.ScreenMatchMode>(data.screenMatchMode);
		writer.Write<System.Single>(data.matchWidthOrHeight);
		writer.Write<UnityEngine.UI.CanvasScaler.Unit>(data.physicalUnit);
		writer.Write<System.Single>(data.fallbackScreenDPI);
		writer.Write<System.Single>(data.defaultSpriteDPI);
		writer.Write<System.Single>(data.dynamicPixelsPerUnit);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.CanvasScaler c = ES2Type.GetOrCreate<UnityEngine.UI.CanvasScaler>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.CanvasScaler data = (UnityEngine.UI.CanvasScaler)c;
		
		// uiScaleMode comes first and the per-mode settings follow; all of them are restored
		// whichever mode is selected.
		data.uiScaleMode = reader.Read<UnityEngine.UI.CanvasScaler.ScaleMode>();
		data.referencePixelsPerUnit = reader.Read<System.Single>();
		data.scaleFactor = reader.Read<System.Single>();
		data.referenceResolution = reader.Read<UnityEngine.Vector2>();
		data.screenMatchMode = reader.Read<UnityEngine.UI.CanvasScaler.ScreenMatchMode>();
		data.matchWidthOrHeight = reader.Read<System.Single>();
		data.physicalUnit = reader.Read<UnityEngine.UI.CanvasScaler.Unit>();
		data.fallbackScreenDPI = reader.Read<System.Single>();
		data.defaultSpriteDPI = reader.Read<System.Single>();
		data.dynamicPixelsPerUnit = reader.Read<System.Single>();
		data.useGUILayout = reader.Read<System.Boolean>();
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores the horizontal and vertical fit modes, then useGUILayout, enabled and hideFlags, the
/// trailing trio that ends every handler here except RectTransform and AudioClip.
/// </summary>
public class ES2UserType_UnityEngineUIContentSizeFitter : ES2Type
{
	public ES2UserType_UnityEngineUIContentSizeFitter() : base(typeof(UnityEngine.UI.ContentSizeFitter))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.ContentSizeFitter data = (UnityEngine.UI.ContentSizeFitter)obj;
		
		writer.Write<UnityEngine.UI.ContentSizeFitter.FitMode>(data.horizontalFit);
		writer.Write<UnityEngine.UI.ContentSizeFitter.FitMode>(data.verticalFit);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.ContentSizeFitter c = ES2Type.GetOrCreate<UnityEngine.UI.ContentSizeFitter>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.ContentSizeFitter data = (UnityEngine.UI.ContentSizeFitter)c;
		
		data.horizontalFit = reader.Read<UnityEngine.UI.ContentSizeFitter.FitMode>();
		data.verticalFit = reader.Read<UnityEngine.UI.ContentSizeFitter.FitMode>();
		data.useGUILayout = reader.Read<System.Boolean>();
		// enabled is restored after the fit modes, so a stored false leaves the fitter configured
		// but inactive.
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores whether reversed graphics are ignored and which kinds of object block raycasts, followed
/// by the shared behaviour flags.
/// </summary>
public class ES2UserType_UnityEngineUIGraphicRaycaster : ES2Type
{
	public ES2UserType_UnityEngineUIGraphicRaycaster() : base(typeof(UnityEngine.UI.GraphicRaycaster))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.GraphicRaycaster data = (UnityEngine.UI.GraphicRaycaster)obj;
		
		writer.Write<System.Boolean>(data.ignoreReversedGraphics);
		writer.Write<UnityEngine.UI.GraphicRaycaster.BlockingObjects>(data.blockingObjects);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.GraphicRaycaster c = ES2Type.GetOrCreate<UnityEngine.UI.GraphicRaycaster>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.GraphicRaycaster data = (UnityEngine.UI.GraphicRaycaster)c;
		
		data.ignoreReversedGraphics = reader.Read<System.Boolean>();
		data.blockingObjects = reader.Read<UnityEngine.UI.GraphicRaycaster.BlockingObjects>();
		data.useGUILayout = reader.Read<System.Boolean>();
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores Image drawing and fill settings, then the Graphic colour and raycast flag; the sprite and
/// material are not among the stored values, so Read leaves them as they are on the target.
/// </summary>
public class ES2UserType_UnityEngineUIImage : ES2Type
{
	public ES2UserType_UnityEngineUIImage() : base(typeof(UnityEngine.UI.Image))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.Image data = (UnityEngine.UI.Image)obj;
		
		writer.Write<UnityEngine.UI.Image.Type>(data.type);
		writer.Write<System.Boolean>(data.preserveAspect);
		writer.Write<System.Boolean>(data.fillCenter);
		writer.Write<UnityEngine.UI.Image.FillMethod>(data.fillMethod);
		writer.Write<System.Single>(data.fillAmount);
		writer.Write<System.Boolean>(data.fillClockwise);
		// fillOrigin is a plain Int32 whose meaning depends on fillMethod, so the two are kept
		// together and fillMethod is restored before it.
		writer.Write<System.Int32>(data.fillOrigin);
		writer.Write<System.Single>(data.alphaHitTestMinimumThreshold);
		writer.Write<System.Boolean>(data.maskable);
		writer.Write<UnityEngine.Color>(data.color);
		writer.Write<System.Boolean>(data.raycastTarget);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.Image c = ES2Type.GetOrCreate<UnityEngine.UI.Image>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.Image data = (UnityEngine.UI.Image)c;
		
		data.type = reader.Read<UnityEngine.UI.Image.Type>();
		data.preserveAspect = reader.Read<System.Boolean>();
		data.fillCenter = reader.Read<System.Boolean>();
		data.fillMethod = reader.Read<UnityEngine.UI.Image.FillMethod>();
		data.fillAmount = reader.Read<System.Single>();
		data.fillClockwise = reader.Read<System.Boolean>();
		data.fillOrigin = reader.Read<System.Int32>();
		data.alphaHitTestMinimumThreshold = reader.Read<System.Single>();
		data.maskable = reader.Read<System.Boolean>();
		data.color = reader.Read<UnityEngine.Color>();
		data.raycastTarget = reader.Read<System.Boolean>();
		data.useGUILayout = reader.Read<System.Boolean>();
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Stores ignoreLayout, then min, preferred and flexible sizes as width and height pairs, then the
/// shared behaviour flags.
/// </summary>
public class ES2UserType_UnityEngineUILayoutElement : ES2Type
{
	public ES2UserType_UnityEngineUILayoutElement() : base(typeof(UnityEngine.UI.LayoutElement))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.LayoutElement data = (UnityEngine.UI.LayoutElement)obj;
		
		writer.Write<System.Boolean>(data.ignoreLayout);
		writer.Write<System.Single>(data.minWidth);
		writer.Write<System.Single>(data.minHeight);
		writer.Write<System.Single>(data.preferredWidth);
		writer.Write<System.Single>(data.preferredHeight);
		writer.Write<System.Single>(data.flexibleWidth);
		writer.Write<System.Single>(data.flexibleHeight);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.LayoutElement c = ES2Type.GetOrCreate<UnityEngine.UI.LayoutElement>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.LayoutElement data = (UnityEngine.UI.LayoutElement)c;
		
		// The six sizes are read back in width-then-height pairs, matching the pairs Write emits.
		data.ignoreLayout = reader.Read<System.Boolean>();
		data.minWidth = reader.Read<System.Single>();
		data.minHeight = reader.Read<System.Single>();
		data.preferredWidth = reader.Read<System.Single>();
		data.preferredHeight = reader.Read<System.Single>();
		data.flexibleWidth = reader.Read<System.Single>();
		data.flexibleHeight = reader.Read<System.Single>();
		data.useGUILayout = reader.Read<System.Boolean>();
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Saves and restores VerticalLayoutGroup: the spacing and force-expand values of
/// HorizontalOrVerticalLayoutGroup, then the alignment of LayoutGroup.
/// </summary>
public class ES2UserType_UnityEngineUIVerticalLayoutGroup : ES2Type
{
	public ES2UserType_UnityEngineUIVerticalLayoutGroup() : base(typeof(UnityEngine.UI.VerticalLayoutGroup))
	{
	}
	
	public override void Write(object obj, ES2Writer writer)
	{
		UnityEngine.UI.VerticalLayoutGroup data = (UnityEngine.UI.VerticalLayoutGroup)obj;
		
		writer.Write<System.Single>(data.spacing);
		writer.Write<System.Boolean>(data.childForceExpandWidth);
		writer.Write<System.Boolean>(data.childForceExpandHeight);
		// childAlignment sits after the two force-expand flags in the stored format; Read expects
		// it in that same position.
		writer.Write<UnityEngine.TextAnchor>(data.childAlignment);
		writer.Write<System.Boolean>(data.useGUILayout);
		writer.Write<System.Boolean>(data.enabled);
		writer.Write<UnityEngine.HideFlags>(data.hideFlags);
	}
	
	public override object Read(ES2Reader reader)
	{
		UnityEngine.UI.VerticalLayoutGroup c = ES2Type.GetOrCreate<UnityEngine.UI.VerticalLayoutGroup>();
		Read(reader, c);
		return c;
	}
	
	public override void Read(ES2Reader reader, object c)
	{
		UnityEngine.UI.VerticalLayoutGroup data = (UnityEngine.UI.VerticalLayoutGroup)c;
		
		data.spacing = reader.Read<System.Single>();
		data.childForceExpandWidth = reader.Read<System.Boolean>();
		data.childForceExpandHeight = reader.Read<System.Boolean>();
		data.childAlignment = reader.Read<UnityEngine.TextAnchor>();
		data.useGUILayout = reader.Read<System.Boolean>();
		data.enabled = reader.Read<System.Boolean>();
		data.hideFlags = reader.Read<UnityEngine.HideFlags>();
	}
}

/// <summary>
/// Hidden from editor code completion. Stores an AudioClip as a field count byte, then name,
/// per-channel sample count, channel count, frequency and the sample array.
/// </summary>
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{	
	public ES2_AudioClip() : base(typeof(UnityEngine.AudioClip))
	{
		key = 25;
	}
	
	public override void Write(object data, ES2Writer writer)
	{
		UnityEngine.AudioClip ac = (UnityEngine.AudioClip)data;
		// The leading byte is the number of fields that follow: name, samples, channels, frequency
		// and sample data. Read loops that many times, so it must match the writes below.
		writer.writer.Write((byte)5);
		
		// GetData fills samples interleaved across channels, so the buffer holds one float per
		// sample per channel: a 44100-sample stereo clip needs 88200 floats.
		float[] samples = new float[ac.samples * ac.channels];
		ac.GetData(samples, 0);
		
		// Name and the three integers go straight to the inner writer; Read takes them back with
		// ReadString and ReadInt32 in the same order.
		writer.writer.Write(ac.name);
		writer.writer.Write(ac.samples);
		writer.writer.Write(ac.channels);
		writer.writer.Write(ac.frequency);
		// The sample array goes through ES2Writer's own Write, so Read restores it with ReadArray
		// and an ES2_float element handler.
		writer.Write(samples);
	}
	
	public override object Read(ES2Reader reader)
	{
		// ac stays null until case 4 runs, which is what a short field count returns.
		UnityEngine.AudioClip ac = null;
		
		string name = string.Empty;
		int lengthSamples = 0;
		int channels = 0;
		int frequency = 0;
		// fieldCount decides how many values are consumed, and the loop index selects which value
		// comes next.
		int fieldCount = reader.reader.ReadByte();
		
		for(int i = 0; i < fieldCount; i++)
		{
			switch(i)
			{
				case 0:
					name = reader.reader.ReadString();
					break;
				case 1:
					lengthSamples = reader.reader.ReadInt32();
					break;
				case 2:
					channels = reader.reader.ReadInt32();
					break;
				case 3:
					frequency = reader.reader.ReadInt32();
					break;
				// The clip is created only after name, length, channels and frequency are known;
				// with a fieldCount of 4 the loop ends at i = 3 and null is returned. Passing
				// false for streaming keeps the data in memory so SetData can fill it from offset
				// 0.
				case 4:
					ac = UnityEngine.AudioClip.Create(name, lengthSamples, channels, frequency, false);
					ac.SetData(reader.ReadArray<float>(new ES2_float()), 0);				
					break;
				// With a fieldCount above 5 the loop reaches this case at i = 5 and returns the
				// finished clip at once, leaving any further stored bytes unread.
				default:
					return ac;
			}
		}
		
		return ac;
	}
}
#pragma warning restore 219
#pragma warning restore 1591
