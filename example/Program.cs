// The host's part, as SHVDN and the game play it: load the mod, set a small scene, run frames, press F9.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;

static class Program
{
    static void Main()
    {
        // The domain hosts the mod's scripts; it must exist before the mod is started.
        ScriptDomain domain = new ScriptDomain();
        // Makes sure the scripts folder exists before the mod is loaded.
        Directory.CreateDirectory("scripts");

        // The player drives a car with a plate; an officer stands close ahead, facing the car.
        Vehicle car = World.CreateVehicle(new Model("sultan"), Vector3.Zero);
        // The plate is set before the mod starts, so the mod sees it from its first frame.
        car.NumberPlate = "EPR 1234";
        Game.Player.Character.SetIntoVehicle(car, VehicleSeat.Driver);
        Ped cop = World.CreatePed(PedHash.Cop01SMY, new Vector3(0f, 8f, 0f), 180f);

        Console.WriteLine("== The game's feed ==");
        // Loads the mod from beside this program and starts its scripts.
        domain.Start(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvolvedPoliceResponse.dll")));

        // The game gives three stars and the officer fights the player.
        Game.Player.WantedLevel = 3;
        cop.Task.FightAgainst(Game.Player.Character);
        // Runs 200 frames at three stars so the mod sees an active chase before it ends.
        domain.RunFrames(200);

        // The player escapes: the chase ends.
        Game.Player.WantedLevel = 0;
        cop.Task.ClearAll();
        domain.RunFrames(60);

        // F9 is pressed only after the chase has ended.
        domain.PressKey(Keys.F9);

        Console.WriteLine();
        Console.WriteLine("== Screen ==");
        // Prints whatever the mod drew on screen during the run.
        foreach (string line in GTA.UI.Screen.Lines)
        {
            Console.WriteLine(line);
        }
    }
}
