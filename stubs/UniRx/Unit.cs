// Stand-in for UniRx's Unit: the value of a stream that only signals that something happened.
namespace UniRx
{
	public struct Unit
	{
		public static readonly Unit Default = new Unit();

		public override string ToString() { return "()"; }
	}
}
