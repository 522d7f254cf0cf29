/*
 * Registers the code-built scenes, loads Menu, then hands console input to HostConsole.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {
    public static void Main() {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        HostConsole.Run(Console.In);
    }
}
