// Test harness: each test starts a fresh game through example/'s Game.Start and plays it with Game.Command.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	protected readonly string Data = Directory.CreateTempSubdirectory("game").FullName;
	protected readonly StringWriter Printed = new StringWriter();
	protected readonly StringWriter Errors = new StringWriter();
	readonly TextWriter stderr = Console.Error;

	protected void Start(params string[] options)
	{
		Console.SetError(Errors);
		Game.Start([.. options, "--data", Data]);
		Host.Out = Printed;
	}

	// Runs input commands, one a line, as the example program reads them.
	protected void Do(params string[] lines)
	{
		foreach (string line in lines) Game.Command(line);
	}

	protected string Screen => Game.Screen();
	protected static PlayerDataManagerScript PData => SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// A script exception is logged and play goes on, as in Unity; on a job's path it is a fault.
	public void Dispose()
	{
		string errors = Errors.ToString();
		Host.Reset();
		Host.Out = Console.Out;
		Console.SetError(stderr);
		Directory.Delete(Data, true);
		Assert.DoesNotContain("Exception", errors);
	}
}
