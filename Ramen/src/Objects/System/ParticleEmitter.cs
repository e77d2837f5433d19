using System;
using Microsoft.Xna.Framework;
using Manticore;

namespace Ramen.Objects.System
{
  /// <summary>
  /// Manages the emission of particles
  /// </summary>
  public class ParticleEmitter
  {
    public struct EmitterSettings
    {
      public string ParticlePoolName;
      public Vector2 MinVelocity;
      public Vector2 MaxVelocity;
      public bool EnableGravity;
      public bool EnableAirFriction;
      public Particle.RenderMode ParticleRenderMode;
      public int StartAngle;
      public int MaxAngleRange;
      public int Duration;
      public int ParticleTTL;
      public int MaxFrequency;
      public int MinFrequency;
      public int ParticlesPerInterval;
      public float AlphaRampSpeed;
      public float RotationSpeed;

      // This next set of fields applies only for a Particle Bag
      public bool IsParticleBag;
      public string[] ParticleEntityNames;
    }

    /// <summary>
    /// We're going to use a single, shared random instance for all emitters.  This reduces processing time 
    /// and also creates a more consistently random pattern for our project's purposes
    /// </summary>
    public static Random Rand;
    
    // parameters for emitter
    protected EmitterSettings mSettings;
    
    // Elapsed time that we've been running for
    protected int mElapsedTime;
    
    // The elapsed time since last firing a round of particles
    protected int mElapsedInterval;
    
    // The time until the next round of particle will be released
    protected int mNextInterval;

    // shows if the emitter has finished
    protected bool mFinished;
    
    // shows if the emitter is running
    protected bool mRunning;
    
    // shows the position of the particle emission
    protected Vector2 mPosition;
    
    // Our particle pool
    protected ParticlePool mSourcePool;

    static ParticleEmitter()
    {
      Rand = new Random(Environment.TickCount);
    }

    /// <summary>
    /// Creates a new Particle Emitter
    /// </summary>
    public ParticleEmitter(Vector2 position, EmitterSettings settings)
    {
      this.mSettings = settings;
      this.mPosition = position;
      this.mFinished = false;
      this.mRunning = false;
      this.mElapsedTime = 0;
      this.mElapsedInterval = 0;
      this.mSourcePool = ParticlePoolManager.Instance().GetPool(mSettings.ParticlePoolName, mSettings.ParticleEntityNames, mSettings.IsParticleBag);
    }

    /// <summary>
    /// Sets the particles to move
    /// </summary>
    public void Start()
    {
      mRunning = true;
      mFinished = false;
      mElapsedInterval = 0;
      mElapsedTime = 0;

      // preload the next interval
      SetNextInterval();
    }

    /// <summary>
    /// Stops the emitter
    /// </summary>
    public void Stop()
    {
      mRunning = false;
      mFinished = true;
    }

    /// <summary>
    /// Updates state
    /// </summary>
    public void Update(GameTime gameTime)
    {
      if (this.mRunning)
      {
        // A Duration of -1 means the emitter runs until Stop is called.
        if (mSettings.Duration != -1)
        {
          // emitter will continue running until the specified duration has passed
          mElapsedTime 
                += gameTime.ElapsedGameTime.Milliseconds;

          if (mElapsedTime >= mSettings.Duration)
          {
            // we've run out of time, so we stop firing
            mFinished = true;
            mRunning = false;
            return;
          }

        }

        mElapsedInterval += gameTime.ElapsedGameTime.Milliseconds;
        if (mElapsedInterval >= mNextInterval)
        {
          // the elapsed interval now exceeds the proposed interval, 
          // so we fire off a bunch of particles
          FireParticle(gameTime);
        }
      }
    }

    protected void SetNextInterval()
    {
      // Gives MinFrequency up to MinFrequency + MaxFrequency - 1 milliseconds, for example 100 and
      // 50 give 100 to 149.
      mNextInterval = Rand.Next(mSettings.MaxFrequency) + mSettings.MinFrequency;
    }

    protected virtual void FireParticle(GameTime gameTime)
    {
      // Obtain as many particles as the settings indicate
      for (int i = 0; i < mSettings.ParticlesPerInterval; i++)
      {
        // When the pool has no free particle that slot is skipped, so a round may fire fewer than
        // ParticlesPerInterval.
        Particle p = mSourcePool.GetParticle();

        if (p != null)
        {
          //Determine trajectory:
          Vector2 testLaunchVector = this.GetRandomLaunchVector();

          // Set movement properties
          p.Movement.EnableGravity = mSettings.EnableGravity;
          p.Movement.MaxMoveVelocity = mSettings.MaxVelocity;
          p.Movement.TerminalVelocity = mSettings.MaxVelocity;
          p.Movement.EnableFriction = mSettings.EnableAirFriction;
          // Move is used here, whereas ParticleBag uses Push for its launch.
          p.Movement.Move(testLaunchVector.X, testLaunchVector.Y);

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
          {  // instant particles
            p.Sprite.Alpha = 1;
          }

          // the particle is not technically a Manticore Entity, so it
          // needs to manually update its own partition
          p.UpdatePartitionBoundingBox();
          p.Sprite.PlayAnimation("Idle");
          ManticoreEngine.GOM.AddEntityToPartitions(p);
        }
      }

      /// Reset elapsed interval
      mElapsedInterval = 0;

      /// set next interval
      SetNextInterval();
    }

    /// <summary>
    /// Each axis is MinVelocity plus 0 to MaxVelocity - 1, truncated to whole numbers; for example
    /// Max 10, Min 2 gives 2 to 11.
    /// </summary>
    protected Vector2 GetRandomVelocity()
    {
      Vector2 vel = Vector2.Zero;
      vel.X = Rand.Next((int)mSettings.MaxVelocity.X) + (int)mSettings.MinVelocity.X;
      vel.Y = Rand.Next((int)mSettings.MaxVelocity.Y) + (int)mSettings.MinVelocity.Y;

      return vel;
    }

    /// <summary>
    /// Obtains a launch vector for a single randomly generated Angle
    /// </summary>
    /// <returns>A vector whose x and y components are between -1 and 1 (like a unit vector)</returns>
    protected Vector2 GetRandomLaunchUnitVector()
    {
      // Angle in degrees from StartAngle up to StartAngle + MaxAngleRange - 1; 0 degrees points
      // along +Y because X uses sine and Y uses cosine.
      int randAngle = Rand.Next(mSettings.MaxAngleRange) + mSettings.StartAngle;

      Vector2 vec = Vector2.Zero;
      float radAngle = MathHelper.ToRadians(randAngle);

      vec.X = (float)Math.Sin(radAngle);
      vec.Y = (float)Math.Cos(radAngle);
      
      // Tiny components are snapped to zero so straight angles give exact axis-aligned vectors
      // before normalizing.
      if (Math.Abs(vec.X) < .001f)
      {
          vec.X = 0;
      }
      if (Math.Abs(vec.Y) < .001f)
      {
          vec.Y = 0;
      }

      vec.Normalize();
      return vec;
    }

    /// <summary>
    /// Returns a non-normalized vector used to send this particle off.  It outputs a unit vector based
    /// on the randomly generated angle within the range of permitted angles, and then scales it with a 
    /// random velocity within X and/or Y boundaries.
    /// </summary>
    protected Vector2 GetRandomLaunchVector()
    {
      Vector2 maxVel = GetRandomVelocity();

      Vector2 launchVector = GetRandomLaunchUnitVector();
      launchVector.X = launchVector.X * maxVel.X;
      launchVector.Y = launchVector.Y * maxVel.Y;

      return launchVector;
    }

    public bool IsRunning
    {
      get { return mRunning; }
    }

    public bool IsFinished
    {
      get { return mFinished; }
    }
  }
}
