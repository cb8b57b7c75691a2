create table Version(version text);
insert into Version(version) values('2.1');

create table AppStatus(GameStart integer not null default 0, Settings integer not null default 0);
insert into AppStatus(GameStart, Settings) values(0, 0);

create table BaseInfo(GameName text, HoleName text, FromDay datetime, ToDay datetime, GameFormat text, Groups integer, Remaining integer, TablePrefix text, PlaceName text, GameMatchOrder integer, UseClass integer, WinPoint integer, W1MaxKumiOfNumber integer, Playoff integer);

create table PlayerLank(ID integer primary key autoincrement, ClassName text, Point integer);

create table PlayerData(PlayerNo integer primary key, HomeName text, HomeNameKana text, KanjiSei text, KanjiMei text, KanaSei text, KanaMei text, PlayerClass integer, LoseCount integer, WinFlag integer, Playoff integer, Kumi integer, KumiOfNumber integer);

create table BoxInfo(Kumi integer, BoxNo integer, PlayerNo integer, Result integer, FreeSpace integer, KikenFlag integer, NextWinBoxNo integer, NextLoseBoxNo integer, NextWinGameNo integer, NextLoseGameNo integer);

create table GameResult(Kumi integer, GameNo integer, GameNoDisp integer, Bracket text, Box1 integer, Box2 integer, Box1Point integer, Box2Point integer, TableNo text, RefereeName text, RefereeHomeName text, StartDateTime text, EndDateTime text, Status integer, StandbyCall integer);
