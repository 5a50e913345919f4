/*
 * Keeps a per-instance table that maps each supported system model to the set of features it
 * offers, and answers whether a given model has a given feature. The constructor fills the table
 * from hard-coded defaults through InitModels, so every query and edit works on a fully built
 * table. GetIsModelFeature reads the table, while AddGPSModule, AddFeature and RemoveFeature
 * change it in place, and those changes stay visible to later queries on the same instance.
 * ResetModelFeature rebuilds the table from the defaults and drops every change made since. Each
 * public method throws a plain Exception for a model that has no entry in the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MagnuM.Enums;
using MagnuM.Models;

namespace MagnuM.Services.SystemModelSwitch
{
    /// <summary>
    /// Holds the mutable feature table behind ISystemModelSwitchService. Seventeen models have
    /// entries: MH830, MH840, MH845, MH860, MH880, M10, M20, S10, S20, S40, S80, iL10, iL20, iX10,
    /// iX20, iS40 and iS80. Any other EModelSystem value is rejected by every public method. All
    /// methods act on the one table owned by this instance, so two instances never see each other's
    /// edits.
    /// </summary>
    public class SystemModelSwitchService : ISystemModelSwitchService
    {
        /// <summary>
        /// Builds the default table at once, so the first call to any method already finds a
        /// populated dictionary and no separate setup call is needed.
        /// </summary>
        public SystemModelSwitchService()
        {
            // InitModels is the only code that assigns the models field. Without this call the
            // field would stay null, and the first ContainsKey in any method would throw
            // NullReferenceException instead of the intended unknown-model error.
            InitModels();
        }

        /// <summary>
        /// Answers from the current table, defaults plus any edits, not from the defaults alone.
        /// With the defaults, (MH830, GPS) returns false because the MH entries list Map but not
        /// GPS. After AddGPSModule(MH830) the same call returns true. (S40, GPS) and (iL10,
        /// GeofenceRadius) return true from the start.
        /// </summary>
        public bool GetIsModelFeature(EModelSystem model, EModelFeature feature)
        {
            // Checks the key first because indexing the dictionary with a missing key would throw
            // KeyNotFoundException. This guard reports that case with its own message instead.
            if (!models.ContainsKey(model))
            {
                // Raises the base System.Exception type, so a caller cannot catch it by a narrower
                // type. The table is left unchanged.
                throw new Exception("Unknow system model!");
            }

            // A true result depends only on the feature being present in the model's set. A
            // model's entry is never removed, so after the guard the lookup always finds a set,
            // and that set may be empty if every feature has been removed.
            return models[model].Contains(feature);
        }

        /// <summary>
        /// Gives a model both GPS and Map in one call. This equals AddFeature(model, GPS) followed
        /// by AddFeature(model, Map). For M10, M20, S10 and S20, which start with neither feature,
        /// both are appended. The added features stay until ResetModelFeature rebuilds the table.
        /// </summary>
        public void AddGPSModule(EModelSystem model)
        {
            // Validates the model before building the feature list, so an unknown model fails
            // without any change to the table.
            if (!models.ContainsKey(model))
            {
                // Same plain Exception and message as the other public methods, so callers handle
                // an unknown model the same way everywhere.
                throw new Exception("Unknow system model!");
            }

            // Many entries already list Map by default, for example MH830. For those, only GPS is
            // actually added. For models that list both, such as S40, nothing
            // changes.
            var gpsFuncs = new List<EModelFeature>
            {
                EModelFeature.GPS,
                EModelFeature.Map
            };

            // Walks GPS first and then Map. For a model lacking both, they are appended in that
            // order after the model's existing features.
            foreach (var func in gpsFuncs)
            {
                // The membership test makes repeated calls harmless. A second AddGPSModule on the
                // same model finds both features present and adds nothing.
                if (!models[model].Contains(func))
                {
                    // Changes the set stored in the shared table itself, so every later
                    // GetIsModelFeature for this model on this instance sees the new feature.
                    models[model].Add(func);
                }
            }
        }

        /// <summary>
        /// Adds one feature to one model's set in the live table. For example, AddFeature(M10,
        /// GeofenceRadius) makes GetIsModelFeature(M10, GeofenceRadius) return true until the next
        /// ResetModelFeature. Adding a feature the model already has changes nothing.
        /// </summary>
        public void AddFeature(EModelSystem model, EModelFeature feature)
        {
            // Rejects a model with no entry before touching any set. A feature cannot be attached
            // to a model the table does not already list.
            if (!models.ContainsKey(model))
            {
                throw new Exception("Unknow system model!");
            }

            // Skips the add when the feature is already listed. Calling this repeatedly with the
            // same arguments leaves the set as it was after the first call.
            if (!models[model].Contains(feature))
            {
                // Appends to the model's existing set object in the dictionary, so the change
                // persists for this service instance.
                models[model].Add(feature);
            }
        }

        /// <summary>
        /// Takes one feature away from one model in the live table. For example,
        /// RemoveFeature(MH830, Map) makes GetIsModelFeature(MH830, Map) return false. A later
        /// AddGPSModule(MH830) or ResetModelFeature would list Map again. Removing a feature the
        /// model lacks is a no-op.
        /// </summary>
        public void RemoveFeature(EModelSystem model, EModelFeature feature)
        {
            // Validates the model first, so an unknown model raises an error instead of being
            // treated as a successful no-op removal.
            if (!models.ContainsKey(model))
            {
                // Uses the same plain Exception and message as the other members, which keeps
                // error handling uniform for callers.
                throw new Exception("Unknow system model!");
            }

            // Calls Remove only when the feature is present. A missing feature returns quietly
            // without raising an error.
            if (models[model].Contains(feature))
            {
                // The removal lasts until ResetModelFeature rebuilds the table or a later
                // AddFeature or AddGPSModule puts the feature back.
                models[model].Remove(feature);
            }
        }

        /// <summary>
        /// Replaces the models field with a new dictionary holding new feature sets for every
        /// model. Nothing from the previous table is reused, which is how ResetModelFeature
        /// discards edits.
        /// </summary>
        private void InitModels()
        {
            // The dictionary initializer calls Add for each entry, so listing the same model twice
            // would make construction, and any reset, throw ArgumentException. The MH entries
            // share a base that includes OnlyPercentSensors, CommandHack and Map, and none of them
            // list GPS. The other twelve models share a larger base with PreheatingState, a third
            // additional channel, GSM, FuelLevel, HasMessageTypes, NeedNotification,
            // TrackBuilding, LastUpdateSystemData, SystemApiV2 and AvailableSysFunction.
            // IsEngineTurnedOn, AutoRunEngine, GPS, Map and GeofenceRadius then differ from model
            // to model. All seventeen entries list AddedChanel.
            models = new Dictionary<EModelSystem, ModelSystemFeatures>
            {
                {
                    EModelSystem.MH830, new ModelSystemFeatures
                    {
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,

                        EModelFeature.OnlyPercentSensors,
                        EModelFeature.AddedChanel,
                        EModelFeature.CommandHack,
                        EModelFeature.Map
                    }
                },
                {
                    EModelSystem.MH840, new ModelSystemFeatures
                    {
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.OnlyPercentSensors,
                        EModelFeature.AddedChanel,
                        EModelFeature.CommandHack,
                        EModelFeature.Map
                    }
                },
                {
                    EModelSystem.MH845, new ModelSystemFeatures
                    {
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.OnlyPercentSensors,
                        EModelFeature.AddedChanel,
                        EModelFeature.CommandHack,
                        EModelFeature.Map
                    }
                },
                {
                    EModelSystem.MH860, new ModelSystemFeatures
                    {
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,

                        EModelFeature.OnlyPercentSensors,
                        EModelFeature.AddedChanel,
                        EModelFeature.CommandHack,
                        EModelFeature.Map
                    }
                },
                {
                    EModelSystem.MH880, new ModelSystemFeatures
                    {
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.OnlyPercentSensors,
                        EModelFeature.AddedChanel,
                        EModelFeature.CommandHack,
                        EModelFeature.Map
                    }
                },
                {
                    EModelSystem.M10, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.TrackBuilding,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.M20, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.TrackBuilding,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.S10, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.S20, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.S40, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,
                        EModelFeature.GPS,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,
                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.Map,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.S80, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,
                        EModelFeature.GPS,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,
                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.Map,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iL10, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.Map,
                        EModelFeature.GPS,
                        EModelFeature.TrackBuilding,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iL20, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.Map,
                        EModelFeature.GPS,
                        EModelFeature.TrackBuilding,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iX10, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.Map,
                        EModelFeature.GPS,
                        EModelFeature.TrackBuilding,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iX20, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.Map,
                        EModelFeature.GPS,
                        EModelFeature.TrackBuilding,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iS40, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,
                        EModelFeature.GPS,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,
                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.Map,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.AvailableSysFunction
                    }
                },
                {
                    EModelSystem.iS80, new ModelSystemFeatures
                    {
                        // Стандартные возможности
                        EModelFeature.OpenTrunk,
                        EModelFeature.EngineState,
                        EModelFeature.PreheatingState,
                        EModelFeature.AdditionalChannel_1_State,
                        EModelFeature.AdditionalChannel_2_State,
                        EModelFeature.AdditionalChannel_3_State,
                        EModelFeature.AdditionalChannel_1,
                        EModelFeature.AdditionalChannel_2,
                        EModelFeature.AdditionalChannel_3,
                        EModelFeature.AHJState,
                        EModelFeature.AlarmState,
                        EModelFeature.BlockEngine,
                        EModelFeature.ServiceModeState,

                        // Методы связи
                        EModelFeature.GSM,
                        EModelFeature.GPS,

                        // Показатели
                        EModelFeature.EngineTemperature,
                        EModelFeature.CarBattery,
                        EModelFeature.PassengerCompartmentTemperature,
                        EModelFeature.FuelLevel,

                        // Ограничения
                        EModelFeature.HasMessageTypes,
                        EModelFeature.IsEngineTurnedOn,

                        EModelFeature.AddedChanel,

                        EModelFeature.NeedNotification,

                        EModelFeature.AutoRunEngine,

                        EModelFeature.TrackBuilding,
                        EModelFeature.LastUpdateSystemData,
                        EModelFeature.Map,
                        EModelFeature.SystemApiV2,
                        EModelFeature.GeofenceRadius,
                        EModelFeature.AvailableSysFunction
                    }
                }
            };
        }

        /// <summary>
        /// Restores every model to its default feature set. This undoes all AddGPSModule,
        /// AddFeature and RemoveFeature calls made on this instance. For example, after
        /// AddGPSModule(M10) and then this call, GetIsModelFeature(M10, GPS) is false again.
        /// </summary>
        public void ResetModelFeature()
        {
            // Rebuilds the table instead of undoing each edit, because the edits are not recorded
            // anywhere. Only a full rebuild returns the table to its defaults.
            InitModels();
        }

        /// <summary>
        /// Holds the only copy of the table for this instance and is private, so other code changes
        /// it only through the public methods. It is assigned in InitModels, during construction
        /// and on each reset.
        /// </summary>
        private IDictionary<EModelSystem, ModelSystemFeatures> models;
    }
}
