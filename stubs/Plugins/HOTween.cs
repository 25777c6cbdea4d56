// Stand-in for HOTween v1 (Holoville.HOTween): a tween sets its target's properties (found by name) to their end values on the
// next frame, then calls OnUpdate and OnComplete; a sequence does so for its tweens in order and then calls its own OnComplete.
// Yoyo loops of an even count come back to the start value; endless loops (-1) land on the end value and never complete.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	public enum EaseType { EaseInQuad, EaseOutCubic }
	public enum LoopType { Yoyo }

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal readonly List<bool> relative = new List<bool>();
		internal int loops = 1;
		internal bool yoyo;
		internal TweenDelegate.TweenCallback onComplete, onUpdate;

		public TweenParms Prop(string p_propName, object p_endValOrPlugin) { return Prop(p_propName, p_endValOrPlugin, false); }

		public TweenParms Prop(string p_propName, object p_endValOrPlugin, bool p_isRelative)
		{
			props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin));
			relative.Add(p_isRelative);
			return this;
		}

		public TweenParms Ease(EaseType p_easeType) { return this; }

		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			yoyo = p_loopType == LoopType.Yoyo;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function) { onUpdate = p_function; return this; }
	}

	public class SequenceParms
	{
		internal TweenDelegate.TweenCallback onComplete;

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
	}

	public abstract class ABSTweenComponent
	{
		internal bool killed;

		public void Kill() { killed = true; }

		// Lands on the next frame unless killed first.
		public void Play()
		{
			NextFrame.Run(() => { if (!killed) Finish(); });
		}

		internal abstract void Finish();
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly TweenParms parms;
		internal bool inSequence;

		internal Tweener(object target, TweenParms parms)
		{
			this.target = target;
			this.parms = parms;
		}

		internal override void Finish()
		{
			killed = true;
			UnityEngine.Object uo = target as UnityEngine.Object;
			if (target == null || (!ReferenceEquals(uo, null) && uo == null)) return;
			for (int i = 0; i < parms.props.Count; i++) Land(parms.props[i].Key, parms.props[i].Value, parms.relative[i]);
			if (parms.onUpdate != null) parms.onUpdate();
			if (parms.loops >= 0 && parms.onComplete != null) parms.onComplete();
		}

		void Land(string name, object end, bool isRelative)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo pi = target.GetType().GetProperty(name, flags);
			FieldInfo fi = pi == null ? target.GetType().GetField(name, flags) : null;
			if (pi == null && fi == null) return;
			Type type = pi != null ? pi.PropertyType : fi.FieldType;
			object start = pi != null ? pi.GetValue(target, null) : fi.GetValue(target);
			if (isRelative) end = Add(start, end);
			if (type == typeof(Quaternion) && end is Vector3) end = Quaternion.Euler((Vector3)end);
			else if (end is IConvertible && type != end.GetType()) end = Convert.ChangeType(end, type);
			object value = parms.yoyo && parms.loops > 0 && parms.loops % 2 == 0 ? start : end;
			if (pi != null) pi.SetValue(target, value, null);
			else fi.SetValue(target, value);
		}

		static object Add(object a, object b)
		{
			if (a is Vector3 && b is Vector3) return (Vector3)a + (Vector3)b;
			if (a is Vector2 && b is Vector2) return (Vector2)a + (Vector2)b;
			return Convert.ToSingle(a) + Convert.ToSingle(b);
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly SequenceParms parms;
		readonly List<Tweener> members = new List<Tweener>();

		public Sequence(SequenceParms p_parms) { parms = p_parms; }

		// The tween now runs as part of the sequence only; the return value is the sequence's length, which is not kept.
		public float Append(Tweener p_twMember)
		{
			p_twMember.inSequence = true;
			members.Add(p_twMember);
			return 0f;
		}

		internal override void Finish()
		{
			killed = true;
			foreach (Tweener t in members) if (!t.killed) t.Finish();
			if (parms.onComplete != null) parms.onComplete();
		}
	}

	public class HOTween
	{
		// Starts at once, as HOTween does; a tween appended to a sequence waits for the sequence instead.
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_parms);
			NextFrame.Run(() => { if (!tweener.killed && !tweener.inSequence) tweener.Finish(); });
			return tweener;
		}

		public static int Kill(Tweener p_tweener)
		{
			if (p_tweener == null || p_tweener.killed) return 0;
			p_tweener.Kill();
			return 1;
		}
	}
}
