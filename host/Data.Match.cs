/*
 * Builds the match data: weapon counts for one to nine characters and, for each map, its task
 * stations paired with mini game types. Tasks turns the stations into named TaskInfo assets with
 * localized texts. Every call creates fresh objects through Asset, so two calls never share an
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteVan.Mimicry.Game.Levels;
using ElteVan.Mimicry.MiniGames;
using ElteVan.Mimicry.Game.Modes;
using ElteVan.Mimicry.Game.Tasks;
using ElteVan.Mimicry.Objects.Weapons;
using I2.Loc;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// The weapons a classic round places, one row per character count.
        /// </summary>
        public static WeaponConfigItem[] Weapons()
        {
            // Range(1, 9) yields counts 1 to 9, and integer division sets each weapon's count. For
            // 6 characters that is pistols (6+1)/2 = 3, shotguns 6/3 = 2, flamethrowers 6/4 = 1
            // and rifles 6/5 = 1; a single character gets one pistol and nothing else.
            return Enumerable.Range(1, 9).Select(count => new WeaponConfigItem
            {
                playerCount = count, pistolCount = (count + 1) / 2, shotgunCount = count / 3, flamethrowerCount = count / 4, rifleCount = count / 5
            }).ToArray();
        }

        /// <summary>
        /// Each map's tasks, named after the station classes that src keeps for the map
        /// (Objects/Interactive/Tasks, its School and Space folders), with the mini game each plays.
        /// </summary>
        public static readonly Dictionary<SceneType, (string Station, Type Game)[]> MapGames = new()
        {
            [SceneType.PolarBase] = new[]
            {
                ("Dynamite", typeof(DynamiteGame)), ("ElectricalPanel", typeof(RepairElectricBox)), ("FanController", typeof(QTEGame)),
                ("GateComputer", typeof(ActivateComputer)), ("GateGenerator", typeof(StartGeneratorGame)), ("Microscope", typeof(SearchingGame)),
                ("Radio", typeof(SendSOS)), ("Safe", typeof(KeysGame)), ("SafetySystemComputer", typeof(DisableSecuritySystem)),
                ("Samples", typeof(CollectWaterSamples)), ("Server", typeof(CopyDataGame))
            },
            [SceneType.School] = new[]
            {
                ("Antenna", typeof(TurnOnAntennas)), ("CloseWater", typeof(CloseWaterGame)), ("DisinfectSchool", typeof(DisinfectVentilation)),
                ("IsolateMeteorite", typeof(CloseMeteoriteGame)), ("MineSchool", typeof(MineBuilding)), ("Radar", typeof(TrailGame)),
                ("TakeBloodSamples", typeof(CollectBloodSamples)), ("TakeDocs", typeof(TakeDocuments)), ("TakeFilm", typeof(TakeFilms)),
                ("TakeSamples", typeof(TakeSamples)), ("TakeTissuesSamples", typeof(CollectTissueSamples))
            },
            [SceneType.Space] = new[]
            {
                ("ContactTheEarth", typeof(ContactEarthGame)), ("CrewAnalyze", typeof(CollectCrewAnalyzes)), ("Cryocapsule", typeof(TurnOnCryocapsules)),
                ("Defence", typeof(ActivateDefence)), ("ExperimentalPlant", typeof(CollectExperimentalPlants)), ("FusionReactor", typeof(StopFusionReactor)),
                ("Hibernator", typeof(PlaceEmbryosInHibernators)), ("PersonalRecord", typeof(RetrievePersonalRecords)),
                ("RemoteControl", typeof(SetStationToRemoteControl)), ("Rover", typeof(PowerOffRoverGame)), ("SolarPanel", typeof(CloseCircuit))
            }
        };

        public static TaskInfo[] Tasks(SceneType map)
        {
            // Keeps the dictionary's order and makes one TaskInfo per station, named after it; a
            // map missing from MapGames makes the indexer throw KeyNotFoundException.
            return MapGames[map].Select(x => Asset<TaskInfo>(x.Station, task =>
            {
                // Each text reads a term built from the station name and a fixed suffix, so the
                // station Radio reads Tasks/Radio/Pickup, Tasks/Radio/Activate, Tasks/Radio/Take
                // and Tasks/Radio/Done; renaming a station changes all four terms.
                task.pickupDescription = new LocalizedString { mTerm = "Tasks/" + x.Station + "/Pickup" };
                task.activateDescription = new LocalizedString { mTerm = "Tasks/" + x.Station + "/Activate" };
                task.takeMessage = new LocalizedString { mTerm = "Tasks/" + x.Station + "/Take" };
                task.doneMessage = new LocalizedString { mTerm = "Tasks/" + x.Station + "/Done" };
            })).ToArray();
        }
    }
}
