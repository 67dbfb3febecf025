// Plays the Unity player's part for the SDK: creates its object, runs frames until Start answers,
// then quits. Run it from the repo root, the Unity project root, where the SDK reads Assets/.
using System;
using System.Threading;
using UnityEngine;
using Valrinor.SDK;

NZApplication.Initialize();

bool started = false;
NZApplication.Start((NZResult result, bool isAuthorized) =>
{
    Console.WriteLine("Start: code " + result.code + ", isAuthorized " + isAuthorized);
    started = true;
});

while (!started)
{
    Application.RunFrame();
    Thread.Sleep(10);
}

Console.WriteLine("SDK version: " + NZApplication.sdkVersion);
Application.Quit();
