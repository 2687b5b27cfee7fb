namespace DialogueSystem { }
