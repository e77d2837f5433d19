using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Manticore;

namespace Ramen.Objects.System
{
  /// <summary>
  /// Emitter that fires a fixed set of named particles once and then stops itself.
  /// </summary>
  public class ParticleBag : ParticleEmitter
  {
    public struct BagEmitterSettings
    {
      public EmitterSettings BaseEmitterSettings;
      public string[] ParticleNames;
      public int[] ParticlesFromEachPool;
    }

    private BagEmitterSettings mBagSettings;
    
    public ParticleBag(Vector2 position, EmitterSettings settings) : base(position, settings)
    {
      mBagSettings = this.CreateBagSettings(settings);
    }

    /// <summary>
    /// Counts duplicates in ParticleEntityNames: names A, B, A give A with 2 particles and B with
    /// 1. ParticleEntityNames must not be null.
    /// </summary>
    protected BagEmitterSettings CreateBagSettings(EmitterSettings settings)
    {
      Dictionary<String, int> namesCount = new Dictionary<string, int>();

      for (int i = 0; i < settings.ParticleEntityNames.Length; i++)
      {
        string name = settings.ParticleEntityNames[i];
        if (namesCount.ContainsKey(name))
        {
          namesCount[name]++;
        }
        else
        {
          namesCount.Add(name, 1);
        }
      }

      BagEmitterSettings newBagSettings = new BagEmitterSettings();
      newBagSettings.BaseEmitterSettings = settings;
      newBagSettings.ParticleNames = new string[namesCount.Count];
      newBagSettings.ParticlesFromEachPool = new int[namesCount.Count];
      int j = 0;

      foreach (KeyValuePair<string, int> pair in namesCount)
      {
        newBagSettings.ParticleNames[j] = pair.Key;
        newBagSettings.ParticlesFromEachPool[j] = pair.Value;
        j++;
      }

      return newBagSettings;
    }

    /// <summary>
    /// Overridden to use our special FireParticle behavior instead of the normal particle pool.  Also
    /// note that the bag will stop itself after it fires.
    /// </summary>
    protected override void FireParticle(GameTime gameTime)
    {
      for (int i = 0; i < mBagSettings.ParticleNames.Length; i++)
      {
        string partName = mBagSettings.ParticleNames[i];
        int numToFire = mBagSettings.ParticlesFromEachPool[i];

        for (int j = 0; j < numToFire; j++)
        {
          // The pool is fetched per particle by name and flagged as a bag pool.
          ParticlePool pool = ParticlePoolManager.Instance().GetPool(partName, mBagSettings.ParticleNames, true);

          Particle p = pool.GetParticle();

          if (p != null)
          {
            //Determine trajectory:
            Vector2 testLaunchVector = this.GetRandomLaunchVector();

            // Set movement properties
            p.Movement.EnableGravity = mSettings.EnableGravity;
            p.Movement.MaxMoveVelocity = mSettings.MaxVelocity;
            p.Movement.TerminalVelocity = mSettings.MaxVelocity;
            p.Movement.Push(testLaunchVector.X, testLaunchVector.Y);

            // Set rotation properties
            p.RotationSpeed = mSettings.RotationSpeed;

            //set position
            p.Position = mPosition;

            // set TTL
            p.TTL = mSettings.ParticleTTL;

            // store spawn time
            p.SpawnTime = gameTime.TotalGameTime.TotalMilliseconds;

            // we actually fire the entity here, so we must set the alpha
            // before that, or else we'll get visual artifacts
            if (mSettings.ParticleRenderMode == Particle.RenderMode.FadeIn)
            {
              // start it with an alpha of 0 and ramp it up
              p.Sprite.Alpha = 0;
              p.Sprite.FadeIn(mSettings.AlphaRampSpeed);
            }
            else if (mSettings.ParticleRenderMode == Particle.RenderMode.FadeOut)
            {
              // start it with an alpha of 1 and ramp it down
              p.Sprite.Alpha = 1;
              p.Sprite.FadeOut(mSettings.AlphaRampSpeed);
            }
            else
            { // instant particles
              p.Sprite.Alpha = 1;
            }

            // the particle is not technically a Manticore Entity, so it
            // needs to manually update its own partition
            p.UpdatePartitionBoundingBox();
            p.Sprite.PlayAnimation("Idle");
            ManticoreEngine.GOM.AddEntityToPartitions(p);
          }
        }
      }

      /// Stop emitting
      this.Stop();
    }
  }
}
