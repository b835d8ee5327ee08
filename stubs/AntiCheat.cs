// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): ObscuredInt keeps its value XORed
// with a key of its own beside a plain decoy, and reports a changed decoy to ObscuredCheatingDetector.
// InjectionDetector is a plain stand-in: nothing can be injected into the stand-in engine.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int key;
		readonly int hiddenValue;
		readonly int fakeValue;

		ObscuredInt(int value)
		{
			key = System.Random.Shared.Next();
			hiddenValue = value ^ key;
			fakeValue = value;
		}

		int Value
		{
			get
			{
				int value = hiddenValue ^ key;
				if (value != fakeValue) Detectors.ObscuredCheatingDetector.Report();
				return value;
			}
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public override string ToString() { return Value.ToString(); }
	}
}

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action onDetection;

		public static void StartDetection(Action callback) { onDetection = callback; }

		internal static void Report()
		{
			Action callback = onDetection;
			onDetection = null;
			callback?.Invoke();
		}
	}

	public static class InjectionDetector
	{
		public static void StartDetection(Action callback) { }
	}
}
