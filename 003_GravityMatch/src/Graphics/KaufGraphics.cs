using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GravityMatch.GameObjects;

namespace GravityMatch.Graphics
{
    /// <summary>
    /// Owns the camera, the particle systems and the helpers that draw 3D objects and billboards.
    /// Camera slides only advance when Update is called.
    /// </summary>
    public class KaufGraphics
    {
        GraphicsDevice graphicsDevice;      // stores a reference to the applicaiton graphics device
        /// <summary>
        /// A positive value multiplies particle time, a negative value divides it, and 0 leaves it
        /// unchanged.
        /// </summary>
        int timeModifier;                   // lets us scale the time passed to various functions for effects

        // particle system container
        List<ParticleSystem> particleSystems;

        // particle dictionary to assign systems which we can use to identify them when calling several functions
        Dictionary<string, int> particleSystemDictionary;

        // can pause the particle effects from updating
        bool particlesPaused;
        
        // particle shader
        Effect particleShader;

        // for positioning much textures
        BasicEffect billboardEffect;                        // contains all effects for this particular mesh instance
        VertexDeclaration billboardVertDec;                 // this is the vertex declaration

        Matrix cameraProjectionMatrix;
        Matrix cameraViewMatrix;

        Vector3 cameraPosition = Vector3.Zero;
        Vector3 cameraPositionDestination = Vector3.Zero;
        Vector3 cameraPositionVelocity = Vector3.Zero;

        Vector3 cameraLookAt = Vector3.Zero;
        Vector3 cameraLookAtDestination = Vector3.Zero;
        Vector3 cameraLookAtVelocity = Vector3.Zero;

        public KaufGraphics(GraphicsDevice GraphicsDevice)
        {
            graphicsDevice = GraphicsDevice;
            timeModifier = 0;

            // create the camera & projection matrix

            cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, cameraLookAt, Vector3.Up);
            // The near plane is 1 and the far plane is 30000, so anything outside that depth range
            // is clipped. The aspect ratio is read only here, so a later viewport change does not
            // reach the projection.
            cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(Variables.CAMERA_FIELDOFVIEW), 
                graphicsDevice.Viewport.AspectRatio, 1f, 30000f);

            billboardEffect = new BasicEffect(graphicsDevice);

            // create the billboard
            // vertex declaration
            billboardVertDec = VertexPositionNormalTexture.VertexDeclaration;

            // initialize particle systems
            particleSystems = new List<ParticleSystem>();
            particleSystemDictionary = new Dictionary<string, int>();
        }

        /// <summary>
        /// Loads any shaders that we'll need.
        /// </summary>
        /// <param name="ParticleShader"></param>
        public void LoadShaders(Effect ParticleShader)
        {
            particleShader = ParticleShader;
        }

        /// <summary>
        /// Moves the camera instantly.
        /// </summary>
        /// <param name="Position">New camera location.</param>
        public void SetCamera(Vector3 Position)
        {
            // The destination is left as it was. Zeroing the velocity keeps UpdateCamera from
            // stepping at all, and with zero velocity each axis stays put.
            cameraPosition = Position;
            cameraPositionVelocity = Vector3.Zero;
            UpdateCameraMatrix();
        }

        /// <summary>
        /// Stub function, intended to be called when rotational control is needed.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Rotation"></param>
        public void SetCamera(Vector3 Position, Vector3 Rotation)
        {
        }

        /// <summary>
        /// Smoothly slides the camera to it's new position.
        /// </summary>
        /// <param name="Position">Where to move the camera to.</param>
        /// <param name="Velocity">How fast to move it there on a scale of 0-100.</param>
        public void SetCamera(Vector3 Position, float Velocity)
        {
            cameraPositionDestination = Position;
            // Velocity is a percentage of the distance left at call time, and each Update moves
            // that same fixed step. E.g. X going from 0 to 100 at Velocity 10 moves 10 units per
            // Update and arrives after 10 Updates. At 0 the camera never moves, and above 100 the
            // first step overshoots and snaps to the destination.
            float value = Velocity * .01f;

            cameraPositionVelocity.X = (cameraPositionDestination.X - cameraPosition.X) * value;
            cameraPositionVelocity.Y = (cameraPositionDestination.Y - cameraPosition.Y) * value;
            cameraPositionVelocity.Z = (cameraPositionDestination.Z - cameraPosition.Z) * value;
        }

        /// <summary>
        /// Snaps the camera so it's looking at the point specified instantly.
        /// </summary>
        /// <param name="Position"></param>
        public void SetCameraLookAt(Vector3 Position)
        {
            cameraLookAt = Position;
            cameraLookAtVelocity = Vector3.Zero;
            UpdateCameraMatrix();
        }

        /// <summary>
        /// Smoothly sweeps the camera so it's looking at the point specified.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Velocity"></param>
        public void SetCameraLookAt(Vector3 Position, float Velocity)
        {
            cameraLookAtDestination = Position;
            // Same rule as the position slide: a constant step equal to Velocity percent of the
            // distance left now.
            float value = Velocity * .01f;

            cameraLookAtVelocity.X = (cameraLookAtDestination.X - cameraLookAt.X) * value;
            cameraLookAtVelocity.Y = (cameraLookAtDestination.Y - cameraLookAt.Y) * value;
            cameraLookAtVelocity.Z = (cameraLookAtDestination.Z - cameraLookAt.Z) * value;
        }

        /// <summary>
        /// Updates the master camera view matrix.
        /// </summary>
        private void UpdateCameraMatrix()
        {
            cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, cameraLookAt, Vector3.Up);
        }

        /// <summary>
        /// Updates the camera's position for all scrolling motions.
        /// </summary>
        private void UpdateCamera()
        {
            // update position
            if (cameraPosition.X > cameraPositionDestination.X)
            {
                // Each axis moves by its own velocity. Once the next step would reach or pass the
                // destination, the axis snaps onto it and its velocity drops to 0, so an overshoot
                // is never shown.
                if (cameraPosition.X + cameraPositionVelocity.X <= cameraPositionDestination.X)
                {
                    cameraPosition.X = cameraPositionDestination.X;
                    cameraPositionVelocity.X = 0;
                }
                else
                    cameraPosition.X += cameraPositionVelocity.X;
            }
            else if (cameraPosition.X + cameraPositionVelocity.X >= cameraPositionDestination.X)
            {
                cameraPosition.X = cameraPositionDestination.X;
                cameraPositionVelocity.X = 0;
            }
            else
                cameraPosition.X += cameraPositionVelocity.X;

            // Y and Z, and then the three look-at axes below, follow the same per-axis rule as X.
            if (cameraPosition.Y > cameraPositionDestination.Y)
            {
                if (cameraPosition.Y + cameraPositionVelocity.Y <= cameraPositionDestination.Y)
                {
                    cameraPosition.Y = cameraPositionDestination.Y;
                    cameraPositionVelocity.Y = 0;
                }
                else
                    cameraPosition.Y += cameraPositionVelocity.Y;
            }
            else if (cameraPosition.Y + cameraPositionVelocity.Y >= cameraPositionDestination.Y)
            {
                cameraPosition.Y = cameraPositionDestination.Y;
                cameraPositionVelocity.Y = 0;
            }
            else
                cameraPosition.Y += cameraPositionVelocity.Y;

            if (cameraPosition.Z > cameraPositionDestination.Z)
            {
                if (cameraPosition.Z + cameraPositionVelocity.Z <= cameraPositionDestination.Z)
                {
                    cameraPosition.Z = cameraPositionDestination.Z;
                    cameraPositionVelocity.Z = 0;
                }
                else
                    cameraPosition.Z += cameraPositionVelocity.Z;
            }
            else if (cameraPosition.Z + cameraPositionVelocity.Z >= cameraPositionDestination.Z)
            {
                cameraPosition.Z = cameraPositionDestination.Z;
                cameraPositionVelocity.Z = 0;
            }
            else
                cameraPosition.Z += cameraPositionVelocity.Z;

            // check camera target
            if (cameraLookAt.X > cameraLookAtDestination.X)
            {
                if (cameraLookAt.X + cameraLookAtVelocity.X <= cameraLookAtDestination.X)
                {
                    cameraLookAt.X = cameraLookAtDestination.X;
                    cameraLookAtVelocity.X = 0;
                }
                else
                    cameraLookAt.X += cameraLookAtVelocity.X;
            }
            else if (cameraLookAt.X + cameraLookAtVelocity.X >= cameraLookAtDestination.X)
            {
                cameraLookAt.X = cameraLookAtDestination.X;
                cameraLookAtVelocity.X = 0;
            }
            else
                cameraLookAt.X += cameraLookAtVelocity.X;


            if (cameraLookAt.Y > cameraLookAtDestination.Y)
            {
                if (cameraLookAt.Y + cameraLookAtVelocity.Y <= cameraLookAtDestination.Y)
                {
                    cameraLookAt.Y = cameraLookAtDestination.Y;
                    cameraLookAtVelocity.Y = 0;
                }
                else
                    cameraLookAt.Y += cameraLookAtVelocity.Y;
            }
            else if (cameraLookAt.Y + cameraLookAtVelocity.Y >= cameraLookAtDestination.Y)
            {
                cameraLookAt.Y = cameraLookAtDestination.Y;
                cameraLookAtVelocity.Y = 0;
            }
            else
                cameraLookAt.Y += cameraLookAtVelocity.Y;



            if (cameraLookAt.Z > cameraLookAtDestination.Z)
            {
                if (cameraLookAt.Z + cameraLookAtVelocity.Z <= cameraLookAtDestination.Z)
                {
                    cameraLookAt.Z = cameraLookAtDestination.Z;
                    cameraLookAtVelocity.Z = 0;
                }
                else
                    cameraLookAt.Z += cameraLookAtVelocity.Z;
            }
            else if (cameraLookAt.Z + cameraLookAtVelocity.Z >= cameraLookAtDestination.Z)
            {
                cameraLookAt.Z = cameraLookAtDestination.Z;
                cameraLookAtVelocity.Z = 0;
            }
            else
                cameraLookAt.Z += cameraLookAtVelocity.Z;

            // The view matrix is rebuilt on every Update, even when nothing moved.
            UpdateCameraMatrix();
        }

        /// <summary>
        /// Converts 3D vector to screen co-ordinates.
        /// </summary>
        /// <param name="Position"></param>
        /// <returns></returns>
        public Vector2 WorldToScreen(Vector3 Position)
        {
            // An identity world matrix means Position is taken as a world-space point. The
            // projected Z is depth and is discarded.
            Vector3 temp = graphicsDevice.Viewport.Project(Position, cameraProjectionMatrix, cameraViewMatrix, Matrix.Identity);
            return new Vector2(temp.X, temp.Y);
        }

        /// <summary>
        /// Draws the input gameobject to the graphics buffer. Pass the game onject.
        /// </summary>
        /// <param name="gameobject"></param>
        public void DrawGameObject(GameObject3D gameobject)
        {
            if (gameobject == null)
                // fail fast, not particular about byte cost
                return;

            if (gameobject.model == null)
                // then we won't have a model to draw either
                return;

            // set the blendstate
            if (gameobject.alpha >= 1.0f)
                graphicsDevice.BlendState = BlendState.NonPremultiplied;
            else if (gameobject.alpha == 0) // no sense drawing 0 alpha particle systems
                return;
            else
                graphicsDevice.BlendState = BlendState.AlphaBlend;

            // set the depthstencilstate to default
            graphicsDevice.DepthStencilState = DepthStencilState.Default;

            // iterate through the mesh in the model
            foreach (ModelMesh mesh in gameobject.model.Meshes)
            {
                // loop through the effects
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Every object that uses the same Model shares these effect instances. That is
                    // why lighting, specular, alpha and matrices are all written again on every
                    // draw rather than kept per object. The foreach cast throws
                    // InvalidCastException if a mesh carries an effect that is not a BasicEffect.
                    effect.EnableDefaultLighting();

                    // set per-model specular property data
                    effect.SpecularColor = gameobject.specularColor;
                    effect.SpecularPower = gameobject.specularPower;
                    effect.Alpha = gameobject.alpha;
                    effect.PreferPerPixelLighting = true;

                    // world has to be changed with each render, since scale may be changed as well
                    effect.World = Matrix.CreateFromYawPitchRoll(gameobject.rotation.Y, gameobject.rotation.X, gameobject.rotation.Z) * 
                        Matrix.CreateScale(gameobject.scale) *
                        Matrix.CreateTranslation(gameobject.position);
                    // The world matrix above rotates first, then scales, then translates, since
                    // XNA multiplies row vectors left to right. Yaw comes from rotation.Y, pitch
                    // from rotation.X and roll from rotation.Z.
                    effect.Projection = this.cameraProjectionMatrix;
                    effect.View = this.cameraViewMatrix;
                }

                // Draws every part with the effect settings written above, so all effects must be
                // configured before this call.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws a billboard with the specified sprite and settings.
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="Position"></param>
        /// <param name="Size"></param>
        /// <param name="Color"></param>
        /// <param name="Rotation"></param>
        public void DrawBillboard(Texture2D sprite, Vector3 Position, Vector2? Size, Vector4 Color, Vector3 Rotation)
        {
            // set blendstate
            graphicsDevice.BlendState = BlendState.AlphaBlend;

            // A new Billboard is built on every call. With no Size, the texture's pixel width and
            // height are used. The RGB of Color is dimmed to 80% before drawing, while W passes
            // through as alpha, e.g. (1, 0.5, 0, 1) draws with (0.8, 0.4, 0) at alpha 1.
            Billboard billboard = new Billboard();
            if (Size.HasValue)
                billboard.LoadContent(billboardVertDec, billboardEffect, sprite, Size.Value);
            else
                billboard.LoadContent(billboardVertDec, billboardEffect, sprite, 
                    new Vector2((float)sprite.Width, (float)sprite.Height));

            // draw it
            billboard.Draw(Position, cameraViewMatrix, cameraProjectionMatrix, 
                graphicsDevice, new Vector3(Color.X, Color.Y, Color.Z) * .8f, Color.W, Rotation);
        }

        /// <summary>
        /// Updates all stored particle systems.
        /// </summary>
        /// <param name="Milliseconds"></param>
        public void Update(int Milliseconds)
        {
            // time is modified if TimeScale is set.
            int time;
            // Only particle systems see the scaled time. The camera advances one fixed step per
            // Update whatever Milliseconds, the time scale or the pause state is. With a negative
            // modifier, integer division truncates, e.g. 15 ms at -4 becomes 3 ms, and 2 ms at -4
            // becomes 0.
            if (timeModifier > 0)
                time = Milliseconds * timeModifier;
            else if (timeModifier < 0)
                time = Milliseconds / -timeModifier;
            else
                time = Milliseconds;

            // update the particles if not paused
            if (!particlesPaused)
            { 
                int count = particleSystems.Count;
                for (int i = 0; i < count; i++)
                    particleSystems[i].Update(ref time);
            }

            // update the camera state
            UpdateCamera();
        }

        /// <summary>
        /// Sets the rate at which time passes. This only affects particle systems.
        /// </summary>
        /// <param name="Modifier"></param>
        public void TimeScale(int Modifier)
        {
            // Both 1 and -1 leave time unchanged, just as 0 does.
            timeModifier = Modifier;
        }

        /// <summary>
        /// Resets the particle systems.
        /// </summary>
        public void Particles_ClearParticles()
        {
            int count = particleSystems.Count;
            for (int i = 0; i < count; i++)
                particleSystems[i].ClearParticles();
        }

        /// <summary>
        /// Pauses the particle systems.
        /// </summary>
        /// <param name="Unpause"></param>
        public void Particles_Pause(bool Unpause)
        {
            // The flag is inverted: true resumes updates and false pauses them.
            particlesPaused = !Unpause;
        }

        /// <summary>
        /// Adds a new particle system.
        /// </summary>
        /// <param name="Settings"></param>
        public void Particles_AddSystem(string Name, ParticleSettings Settings)
        {
            // The dictionary stores the list index. Systems are never removed, so stored indices
            // stay valid. A duplicate Name makes Dictionary.Add throw ArgumentException after the
            // system has already been appended to the list.
            particleSystems.Add(new ParticleSystem(graphicsDevice, particleShader, Settings));
            particleSystemDictionary.Add(Name, particleSystems.Count - 1);
        }

        /// <summary>
        /// Adds a particle to the system.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Color"></param>
        public void Particles_AddParticle(string System, Vector3 Position, Vector3 Color)
        {
            // An unknown System name throws KeyNotFoundException. This overload passes zero
            // velocity, a random value of 0 and a time modifier of 0.
            particleSystems[particleSystemDictionary[System]].AddParticle(Position, Vector3.Zero, Color, 0, 0);
        }

        /// <summary>
        /// Adds a particle to the system.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Velocity"></param>
        /// <param name="Color"></param>
        public void Particles_AddParticle(string System, Vector3 Position, Vector3 Velocity, Vector3 Color)
        {
            particleSystems[particleSystemDictionary[System]].AddParticle(Position, Velocity, Color, 0, 0);
        }

        /// <summary>
        /// Adds a particle to the system.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Velocity"></param>
        /// <param name="Color"></param>
        public void Particles_AddParticle(string System, Vector3 Position, Vector3 Velocity, Vector3 Color, float Random)
        {
            particleSystems[particleSystemDictionary[System]].AddParticle(Position, Velocity, Color, Random, 0);
        }

        /// <summary>
        /// Adds a particle to the system.
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Velocity"></param>
        /// <param name="Color"></param>
        /// <param name="TimeModifier"></param>
        public void Particles_AddParticle(string System, Vector3 Position, Vector3 Velocity, Vector3 Color, float Random, int TimeModifier)
        {
            particleSystems[particleSystemDictionary[System]].AddParticle(Position, Velocity, Color, Random, TimeModifier);
        }

        /// <summary>
        /// Submits the draw operations to the graphics buffer.
        /// </summary>
        public void Draw()
        {
            // set the depthstencilstate to depthread so we don't overwrite objects already in the z-buffer unless they're closer and
            // we don't punch through any 3D objects already drawn in the closer z-positions
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            // add particles
            int count = particleSystems.Count;
            // Systems draw in the order they were added. DepthRead tests depth without writing it,
            // so a later system blends over an earlier one. DepthRead stays set after this
            // returns, and DrawGameObject switches back to Default on its own.
            for (int i = 0; i < count; i++)
            {
                particleSystems[i].DrawParticles(ref graphicsDevice, ref cameraViewMatrix, ref cameraProjectionMatrix);
            }
        }

        /// <summary>
        /// Returns the current projection matrix (used to calculate view frustrum).
        /// </summary>
        public Matrix ProjectionMatrix
        {
            // Fixed at construction and never rebuilt.
            get { return cameraProjectionMatrix; }
        }

        /// <summary>
        /// Returns the current camera view matrix (used to caluclate view frustrum).
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return cameraViewMatrix; }
        }

        /// <summary>
        /// Returns the current camera position.
        /// </summary>
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
        }

        /// <summary>
        /// Called by variables.DebugInfo. Returns debug for output.
        /// </summary>
        public string DebugInfo
        {
            get
            {
                int activeParticles = 0;
                // The count is summed across all systems on every read.
                foreach (ParticleSystem particles in particleSystems)
                    activeParticles += particles.Debug_ActiveParticles;

                return "Camera position: " + cameraPosition.ToString() + "\r\n" + 
                    "Active particles: " + activeParticles.ToString();
            }
        }
    }
}
