-- EvreTix 的表（PostgreSQL，代替原站的 SQL Server）
create table if not exists UserInfo (UserID serial primary key, UserName varchar(50) not null unique, UserPwd varchar(32) not null, GroupID int not null default 0);
create table if not exists PayPlat (PayPlatID serial primary key, PayPlatName varchar(50) not null, MD5Key varchar(100) not null, GroupID int not null default 0);
create table if not exists Game (gID serial primary key, GameName varchar(50) not null, Doff int not null default 0);
create table if not exists Game_Area (AreaID serial primary key, AreaName varchar(50) not null, GMID int not null, gID int not null, PointMax int not null default 0, Condition int not null default 0, Sqlstr text not null default '', Rules text not null default '');
create table if not exists Payment (PaymentID serial primary key, PaymentNum varchar(50) not null, Status int not null default 0, PlatformInfo varchar(100) not null default '', SuccessTime timestamp);
create table if not exists GM_Pay (PayID serial primary key, PaymentNum varchar(50) not null, GMID int not null, AreaID int not null, GameUser varchar(50) not null default '', PayPlatID int not null, Money double precision not null default 0, Points int not null default 0, PayTime timestamp not null default now(), CardNum varchar(500) not null default ' ', Status int not null default 0, IsSend int not null default 0, IsChange int not null default 0, IsHidden int not null default 0);
create table if not exists GmSql (ID serial primary key, ExecuteGid int not null, ExecuteSql text not null, IsExecute int not null default 0);
