using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Nodes saved to and loaded from the playback (XML) model: they define static LoadLevel and LoadNode_xml.</summary>
    public interface IPlaybackSave
    {
    }

    /// <summary>Factory-level systems (MES, MCS, the SubCS controllers); the designer does not insert them.</summary>
    public interface IFactorySystem
    {
    }

    public interface IVehicle
    {
    }

    public interface IAgvStation
    {
        List<OCU> LstOCU();

        bool NoSendGoal();

        List<Agv> LstSubGoalAgv { get; }
    }

    public interface IPreprocessSerialization
    {
        void PreprocessForSerialization();

        void PreprocessForDeserialization();
    }
}
