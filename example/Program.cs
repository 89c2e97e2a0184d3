// The example host: builds a scene and runs engine frames, printing what happened.
// Run: dotnet run --project example -- <server port>
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0) Host.UseServer(int.Parse(args[0]));

        var animation = Scenes.LoadingAnimation("Loading", false);
        animation.AnimateDone += () => Debug.Log("Loading animation done at " + Time.time.ToString("0.00") + " s");
        Host.RunUntil(() => animation.UITexture.mainTexture != null);
        Console.WriteLine("First frame shown: " + animation.UITexture.mainTexture.name);
        Host.Frames(10);
        Console.WriteLine("After " + Time.frameCount + " frames: " + animation.UITexture.mainTexture.name);
    }
}
