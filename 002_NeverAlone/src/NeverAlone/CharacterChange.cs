namespace NeverAlone.CharacterChange { }
