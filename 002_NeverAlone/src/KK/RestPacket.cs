namespace KK.RestPacket { }
