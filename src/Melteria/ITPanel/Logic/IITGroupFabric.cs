/*
 * Declares a factory with a single method that returns an ITGroup.
 */
namespace Melteria.ITPanel.Logic {
  public interface IITGroupFabric {
    ITGroup CreateGroups();
  }
}
