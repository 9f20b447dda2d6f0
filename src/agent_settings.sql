CREATE TABLE AppState2 (Key TEXT, Value TEXT);
CREATE TABLE InstSettings (Category TEXT, SchemaVersion INTEGER, Settings TEXT);
CREATE TABLE InstrumentRegistration3 (DeviceId TEXT);
