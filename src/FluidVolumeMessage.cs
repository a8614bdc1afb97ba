/*
 * Pairs a fluid volume with a collider in one value so they can be passed as a message.
 */
using UnityEngine;
public struct FluidVolumeMessage
{
  public FluidVolume fluidVolume;
  public Collider collider;
  public FluidVolumeMessage(FluidVolume fluidVolume, Collider collider)
  {
    this.fluidVolume = fluidVolume;
    this.collider = collider;
  }
}
