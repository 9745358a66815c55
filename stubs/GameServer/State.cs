// Stands in for the game's server: keeps its players in a file between runs when a state file is named.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private static readonly JsonSerializerOptions _stateJson = new JsonSerializerOptions { IncludeFields = true, Converters = { new BigConverter() } };
        private string _stateFile;

        private sealed class Saved
        {
            public int NextUid;
            public List<Player> Players;
        }

        private void Load(string file)
        {
            _stateFile = string.IsNullOrEmpty(file) ? null : file;
            if (_stateFile != null && File.Exists(_stateFile))
            {
                var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(_stateFile), _stateJson);
                _nextUid = saved.NextUid;
                saved.Players.ForEach(p => _players[p.Uid] = p);
            }
        }

        private void Save()
        {
            if (_stateFile != null)
            {
                File.WriteAllText(_stateFile, JsonSerializer.Serialize(new Saved { NextUid = _nextUid, Players = new List<Player>(_players.Values) }, _stateJson));
            }
        }

        private sealed class BigConverter : JsonConverter<BigInteger>
        {
            public override BigInteger Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) => BigInteger.Parse(reader.GetString());

            public override void Write(Utf8JsonWriter writer, BigInteger value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
        }
    }
}
