using UnityEngine;

/// <summary>
/// The scenes of the project's own test scripts, each with the objects its script needs.
/// </summary>
public static class TestScenes
{
	public static void NetTest()
	{
		new GameObject("NetTest").AddComponent<NetTest>();
	}

	/// <summary>
	/// Two cubes, apart, moved to and fro by the script.
	/// </summary>
	public static void Basics()
	{
		Basics basics = new GameObject("Basics").AddComponent<Basics>();
		basics.cubeA = Cube("CubeA", new Vector3(-2f, 0f, 0f));
		basics.cubeB = Cube("CubeB", new Vector3(2f, 0f, 0f));
	}

	public static void Sequences()
	{
		new GameObject("Sequences").AddComponent<Sequences>().target = Cube("Cube", Vector3.zero);
	}

	public static void Test()
	{
		new GameObject("Test").AddComponent<Test>();
	}

	public static void Test2()
	{
		new GameObject("Test2").AddComponent<Test2>();
	}

	/// <summary>
	/// The scene that Test2 loads: empty.
	/// </summary>
	public static void TestScene()
	{
	}

	static Transform Cube(string name, Vector3 position)
	{
		GameObject cube = new GameObject(name);
		cube.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, Vector3.one);
		cube.transform.position = position;
		return cube.transform;
	}
}
