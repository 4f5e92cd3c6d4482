namespace Platforms
{
	/// <summary>
	/// One achievement of the online achievement system. Id and Name may be null for a placeholder
	/// that waits for the server's data; Achieved is updated from the server.
	/// </summary>
	public class Achievement
	{
		public string Id { get; private set; }
		public string Name { get; private set; }
		public bool Achieved { get; set; }

		public Achievement(string id, string name)
		{
			Id = id;
			Name = name;
		}
	}
}
