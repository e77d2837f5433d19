/*
 * Keeps one GameObject pinned to the mount line that the host's current animation frame supplies.
 * AttachObject takes over the attachment's direction control and DetachObject hands it back.
 * Update, called per frame, rebuilds the mount line in world coordinates, sets the attachment's
 * rotation, facing and animation, then moves it to the line's center and updates it. Nothing
 * happens while no attachment is held or while the frame's mount vector is a stub.
 */
using CoreData2D;
using Manticore.Objects;
using Microsoft.Xna.Framework;

namespace Ramen.Objects
{
	public class AttachedEntityAdapter
	{
		private const float NinetyDegreesInRadians = MathHelper.PiOver2;
		private GameObject mHost;
		private GameObject mAttachment;
		private bool mUseRotation;
		private Line mMountVector;

		public AttachedEntityAdapter(GameObject host)
		{
			mHost = host;
			mMountVector = new Line();
			mAttachment = null;
		}

		public void AttachObject(GameObject obj, bool useRotation)
		{
			// Detaching first hands direction control back to any previous attachment before it is
			// replaced.
			DetachObject();

			mAttachment = obj;
			mAttachment.ManualDirectionControl = true;
			mUseRotation = useRotation;
		}

		public void DetachObject()
		{
			if (mAttachment != null)
			{
				mAttachment.ManualDirectionControl = false;
			}

			mAttachment = null;
		}

		private void UpdateMountingPoint()
		{
			mMountVector.StartPoint = mHost.Sprite.AnimationControl.CurrentMountVector.StartPoint;
			mMountVector.EndPoint = mHost.Sprite.AnimationControl.CurrentMountVector.EndPoint;
			// The animation's mount vector is relative to the host, so it is shifted by the host's
			// position before it is used.
			mMountVector.Offset(mHost.Position);
		}

		public void Update(GameTime gameTime)
		{
			if (mAttachment != null)
			{
				UpdateMountingPoint();

				// The stub check reads the host's animation vector, not the shifted local copy.
				if (!mHost.Sprite.AnimationControl.CurrentMountVector.IsStub)
				{
					if (mUseRotation)
					{
						mAttachment.Rotation = mMountVector.NormalAngle;
					}
					else
					{
						mAttachment.Facing = mHost.Facing;

						if (mHost.Facing == BaseEntity.Direction.Left)
						{
							mAttachment.Rotation = mMountVector.FlippedNormalAngle;
						}
						else if (mHost.Facing == BaseEntity.Direction.Up)
						{
							mAttachment.Rotation = mMountVector.NormalAngle;
						}
						else if (mHost.Facing == BaseEntity.Direction.Right)
						{
							mAttachment.Rotation = mMountVector.NormalAngle + NinetyDegreesInRadians;
						}
						else
						{
							// Reached by any facing other than Left, Up or Right; it turns a
							// quarter turn the other way from Right.
							mAttachment.Rotation = mMountVector.NormalAngle - NinetyDegreesInRadians;
						}

						string facing = mHost.Facing.ToString();

						if (!mAttachment.Sprite.PlayingAnimationName.Equals(facing))
						{
							// Left has no animation of its own and plays "Right". Because "Right"
							// never equals "Left", this call runs on every Left frame.
							if (mHost.Facing == BaseEntity.Direction.Left)
							{
								mAttachment.Sprite.PlayAnimation("Right");
							}
							else
							{
								mAttachment.Sprite.PlayAnimation(facing);
							}
						}
					}

					// Placement and update happen only on non-stub frames, so on a stub frame the
					// attachment is neither moved nor updated.
					mAttachment.Position = mMountVector.Center;
					mAttachment.Update(gameTime);
				}
			}
		}

		public Line MountVector
		{
			get { return mMountVector; }
		}

	}

}
