/*
 * Queries and edits a per-model feature set: check, add or remove a feature for a model, add a GPS
 * module, or reset all of it.
 */
using MagnuM.Enums;

namespace MagnuM.Services.SystemModelSwitch
{
	public interface ISystemModelSwitchService
	{
		bool GetIsModelFeature(EModelSystem model, EModelFeature feature);
		void AddGPSModule(EModelSystem model);
		void AddFeature(EModelSystem model, EModelFeature feature);
		void RemoveFeature(EModelSystem model, EModelFeature feature);
		void ResetModelFeature();
	}
}
